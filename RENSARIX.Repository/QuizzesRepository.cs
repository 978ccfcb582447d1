/*
 * Keeps quizzes, their progress and their question sets in Akavache's NormalCache, stored under
 * fixed list keys or under the quiz id. StartQuizz and CompleteQuizz keep started and complete
 * lists beside the master list. GetAvailableQuizzes builds the available group by removing those
 * lists' ids from the master list and filtering by AvailableDate. Question sets are split off when
 * a quiz is stored and read back by quiz id. The list readers return an empty list when a cache
 * read fails.
 */
using Akavache;
using RENSARIX.Common.Models;
using MvvmCross.Platform;
using Eltalia.MvvmCross.Plugins.ResourceLoader;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;

namespace RENSARIX.Repository
{
    public class QuizzesRepository : IQuizzesRepository
    {
        /// <summary>
        /// Key of the master quiz list; each question set is stored under its quiz id instead.
        /// </summary>
        public static string QuizzesKey = "AllQuizzesList";
        public static string StartedQuizzesKey = "StartQuizzesList";
        public static string CompleteQuizzesKey = "CompleteQuizzesList";
        public static string PastQuizzesKey = "PastQuizzesList";

        /// <summary>
        /// Adds up good answers and question counts over quizzes whose set is cached, so quizzes at
        /// 3 of 4 and 1 of 6 give 4 / 10 = 0.4. With no cached set the float division is 0 / 0,
        /// which gives NaN.
        /// </summary>
        public async Task<float> GetTotalScore()
        {
            var allQuizzes = await GetAllQuizData();
            var questionCount = 0f;
            var scoreCount = 0f;

            foreach (var quiz in allQuizzes)
            {
                var quizId = quiz.QuizzId;
                if (!await IsAvailableQuestions(quizId)) continue;
                var questionSet = await GetQuestions(quizId);
                questionCount = questionCount + questionSet.Questions.Count;
                scoreCount = scoreCount + quiz.GoodAnswersCount;
            }

            return scoreCount / questionCount;
        }

        /// <summary>
        /// Example: 3 good answers over 4 stored questions gives 0.75; an id not found here, or a
        /// quiz without a cached set, gives 0.
        /// </summary>
        public async Task<float> GetScoreForQuiz(string quizId)
        {
            var quiz = (await GetAllQuizData()).FirstOrDefault(q => q.QuizzId == quizId);
            if (quiz == null || !await IsAvailableQuestions(quizId)) return 0f;
            var questionSet = await GetQuestions(quizId);

            return 1.0f * quiz.GoodAnswersCount / questionSet.Questions.Count;
        }

        /// <summary>
        /// The available quizzes already exclude ids in the started and complete lists, and this
        /// call may also create the intro quiz.
        /// </summary>
        private async Task<List<Quiz>> GetAllQuizData()
        {
            var unstartedQuizzes = await GetAvailableQuizzes();
            var startedQuizzes = await GetStartedQuizzes();
            var completeQuizzes = await GetCompleteQuizzes();

            List<Quiz> allQuizzes = new List<Quiz>();
            allQuizzes.AddRange(unstartedQuizzes);
            allQuizzes.AddRange(startedQuizzes);
            allQuizzes.AddRange(completeQuizzes);

            return allQuizzes;
        }

        /// <summary>
        /// Replaces the whole master list; quizzes without questions keep any set already cached
        /// under their id.
        /// </summary>
        public async Task StoreQuizzes(List<Quiz> quizzes)
        { 
            //store quizzes
            await CacheConfig.NormalCache.InsertObject(QuizzesRepository.QuizzesKey, quizzes);
            foreach (var quiz in quizzes)
            {
                await StoreQuestionsFromQuiz(quiz);
            }
        }

        /// <summary>
        /// Any failure, such as no list cached yet, yields an empty list, so StoreQuiz then starts
        /// a fresh one.
        /// </summary>
        private async Task<List<Quiz>> GetQuizzesListFromCache()
        {
            try
            {
                var values = await CacheConfig.NormalCache.GetObjects<List<Quiz>>(new[] { QuizzesRepository.QuizzesKey });
                var quizzes = values[QuizzesRepository.QuizzesKey].ToList();

                return quizzes;
            }
            catch (Exception ex)
            {
                return new List<Quiz>();
            }
        }

        /// <summary>
        /// An existing entry with the same id is not replaced, but its question set is still
        /// rewritten when the quiz carries questions.
        /// </summary>
        public async Task StoreQuiz(Quiz quiz)
        {
            var quizzes = await GetQuizzesListFromCache();
            var exist = false;
            foreach (var item in quizzes)
            {
                if (item.QuizzId == quiz.QuizzId)
                {
                    exist = true;
                }
            }

            if (!exist)
            {
                quizzes.Add(quiz);
                await CacheConfig.NormalCache.InsertObject(QuizzesRepository.QuizzesKey, quizzes); 
            }

            await StoreQuestionsFromQuiz(quiz);
        }

        public async Task StoreQuestionsFromQuiz(Quiz quiz)
        {
            if (quiz.Questions == null || quiz.Questions.Count == 0)
                return; 
            var questionSet = new QuizQuestionsSet { UpdatedDate = (long)quiz.UpdatedDate, Questions = quiz.Questions };
            await StoreQuestions(questionSet, quiz.QuizzId);
        }

        /// <summary>
        /// Moves the quiz from the started list to the front of the complete list. Questions is
        /// nulled on the caller's object so the lists carry no question payload. Because it is
        /// async void, callers cannot await the writes.
        /// </summary>
        public async void CompleteQuizz(Quiz quizz)
        {
            quizz.Questions = null;
            var allItems = await GetStartedQuizzes();
            var items = allItems.ToList();
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i].QuizzId == quizz.QuizzId)
                {
                    items.RemoveAt(i);
                    break;
                }
            }
            var completeQuizzes = await GetCompleteQuizzes();
            var currentItems = completeQuizzes.ToList();
            currentItems.Insert(0, quizz);
            await CacheConfig.NormalCache.InsertObject(StartedQuizzesKey, items);
            await CacheConfig.NormalCache.InsertObject(CompleteQuizzesKey, currentItems);
        }

        /// <summary>
        /// Moves the quiz to the front of the started list and drops an earlier entry with its id,
        /// so a restart does not add a duplicate; the master and complete lists are untouched.
        /// </summary>
        public async void StartQuizz(Quiz quizz)
        {
            quizz.Questions = null;
            var allItems = await GetStartedQuizzes();
            var items = allItems.ToList();
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i].QuizzId == quizz.QuizzId)
                {
                    items.RemoveAt(i);
                    break;
                }
            }
            items.Insert(0, quizz);

            await CacheConfig.NormalCache.InsertObject(StartedQuizzesKey, items); 
        }

        /// <summary>
        /// Takes the quiz out of the complete list, zeroes its progress and hands it to StoreQuiz,
        /// which re-adds it to the master list only if its id is missing. CompleteQuizz nulled its
        /// Questions, so StoreQuestionsFromQuiz returns early and the cached set is kept. An
        /// unknown id writes nothing.
        /// </summary>
        public async void ResetCompletedQuiz(string quizId )
        {
            var allItems = await GetCompleteQuizzes();
            var quizz = allItems.Where(i => i.QuizzId.Equals(quizId)).FirstOrDefault();
            if (quizz == null) return;
            var items = allItems.ToList();
            items.Remove(quizz);
            quizz.BadAnswersCount = 0;
            quizz.CurrentStep = 0;
            quizz.GoodAnswersCount = 0;
            quizz.IsComplete = false;
            quizz.OKAnswersCount = 0;
            await CacheConfig.NormalCache.InsertObject(CompleteQuizzesKey, items);
            await StoreQuiz(quizz);

        }

        /// <summary>
        /// Searches only the master list, whose entries StartQuizz and CompleteQuizz do not update;
        /// returns null when no id matches.
        /// </summary>
        public async Task<Quiz> GetQuizById(string quizId)
        {
            foreach (var item in await GetQuizzesListFromCache())
            {
                if (item.QuizzId == quizId)
                    return item;
            }
            return null;
        }


        /// <summary>
        /// Schedules AvailableDate in CreatedDate order. Ids already in the past list are skipped,
        /// and new ones join it until it holds monthsCount ids. Each quiz after that gets fromDate
        /// plus one month per quiz scheduled so far. Any failure returns an empty list.
        /// </summary>
        public async Task<List<Quiz>> SetAvailableDateToQuizzes(DateTime fromDate,DateTime firstDate)
        {
            try
            {
                await CacheConfig.NormalCache.GetObjects<List<Quiz>>(new[] { QuizzesKey });
                List<string> pastQuizzes = await GetPastQuizzesIds();

                var allQuizzes = await GetQuizzesListFromCache();
                allQuizzes = allQuizzes.OrderBy(item => item.CreatedDate).ToList();

                int newQuizCount = 0;
                // A fromDate three calendar months after firstDate gives 3; the same month gives
                // 0, which is raised to 1.
                int monthsCount = (fromDate.Year - firstDate.Year) * 12 + fromDate.Month - firstDate.Month;
                monthsCount = Math.Max(monthsCount, 1);

                foreach (var item in allQuizzes)
                {
                    if (!pastQuizzes.Contains(item.QuizzId))
                    {
                        // Trace with equal dates, an empty past list and quizzes A, B, C: A
                        // becomes past with AvailableDate fromDate, then B gets fromDate plus 1
                        // month and C plus 2. With unequal dates, newly past quizzes keep their
                        // AvailableDate and the next quiz gets fromDate itself.
                        if (pastQuizzes.Count < monthsCount)
                        {
                            pastQuizzes.Add(item.QuizzId);
                            if (fromDate == firstDate)
                            {
                                item.AvailableDate = fromDate;
                                newQuizCount++;
                            }
                        }
                        else
                        {
                            var newMonthDate = fromDate.AddMonths(newQuizCount++);
                            item.AvailableDate = newMonthDate;
                        }
                    }
                }

                await StorePastQuizzesIds(pastQuizzes);
                await StoreQuizzes(allQuizzes);
                return allQuizzes;
            }
            catch (Exception ex)
            {
                return new List<Quiz>();
            }
        }

        /// <summary>
        /// With byDate true it keeps quizzes whose AvailableDate has passed by local time, with
        /// false only future ones; results come newest CreatedDate first.
        /// </summary>
        public async Task<IEnumerable<Quiz>> GetAvailableQuizzes(bool byDate = true)
        {
            try
            {
                var allQuizzes = await GetQuizzesListFromCache();

                var startedQuizzes = (await GetStartedQuizzes()).ToList();

                var completeQuizzes = (await GetCompleteQuizzes()).ToList();
                var withInitQuiz = false;

                var allAllQuizzes = new List<Quiz>();
                allAllQuizzes.AddRange(allQuizzes);
                allAllQuizzes.AddRange(startedQuizzes);
                allAllQuizzes.AddRange(completeQuizzes);

                foreach (var item in allAllQuizzes)
                {
                    if (item.QuizzId == InitQuizKey)
                    {
                        withInitQuiz = true;
                    }
                }

                // The intro quiz is created and stored whenever it is in none of the three lists;
                // adding it to the local list lets this same call return it.
                if (!withInitQuiz)
                {
                    var initQuizItem = await InitDefaultQuizQuestions();
                    allQuizzes.Add(initQuizItem);
                }

                // The master list still holds started and complete quizzes, so they are removed
                // here to keep them out of the available group.
                allQuizzes.RemoveAll(i => startedQuizzes.Any(s => s.QuizzId == i.QuizzId)
                || completeQuizzes.Any(c => c.QuizzId == i.QuizzId));

                var currentDate = DateTime.Now;

                if (byDate)
                {
                    allQuizzes.RemoveAll(i => i.AvailableDate > currentDate);
                }
                else
                {
                    allQuizzes.RemoveAll(i => i.AvailableDate <= currentDate);
                }

                return allQuizzes.OrderByDescending(item => item.CreatedDate);
            }
            catch (Exception ex)
            {
                return new List<Quiz>();
            }
        }

        public static string InitQuizKey = "intro";
        /// <summary>
        /// A missing key or any read failure yields an empty list; StartQuizz keeps the latest
        /// started quiz first.
        /// </summary>
        public async Task<IEnumerable<Quiz>> GetStartedQuizzes()
        {
            try
            {
                var values = await CacheConfig.NormalCache.GetObjects<List<Quiz>>(new[] { StartedQuizzesKey });
                var quizzes = values[StartedQuizzesKey];
                return quizzes;

            }
            catch (Exception)
            {
                return new List<Quiz>();
            }
        }

        public async Task<IEnumerable<Quiz>> GetCompleteQuizzes()
        {
            try
            {
                var values = await CacheConfig.NormalCache.GetObjects<List<Quiz>>(new[] { CompleteQuizzesKey });
                var quizzes = values[CompleteQuizzesKey];
                return quizzes;

            }
            catch (Exception)
            {
                return new List<Quiz>();
            }
        }

        /// <summary>
        /// Future-dated quizzes that were never started fall into no group, because the available
        /// group uses the byDate filter.
        /// </summary>
        public async Task<QuizzesInfo> GetQuizzesInfo()
        {
            var availableGroup = await GetAvailableQuizzes();
            var completeGroup = await GetCompleteQuizzes();
            var startedGroup = await GetStartedQuizzes();

            var quizzesInfo = new QuizzesInfo
            {
                AvailableGroup = availableGroup.ToList(),
                CompleteGroup = completeGroup.ToList(),
                StartedGroup = startedGroup.ToList()
            };

            return quizzesInfo;
        }

        /// <summary>
        /// Has no catch; the score methods check IsAvailableQuestions before calling it.
        /// </summary>
        public async Task<QuizQuestionsSet> GetQuestions(string quizId)
        {
            var values = await CacheConfig.NormalCache.GetObjects<QuizQuestionsSet>(new[] { quizId });
            return values[quizId];
        }

        /// <summary>
        /// Builds the built-in quiz from the bundled "1.0" json resource through MvvmCross's
        /// IResourceLoader. Its fixed created and available dates lie in the past, so it passes the
        /// byDate filter. StoreQuiz adds it to the master list only if the intro id is missing.
        /// </summary>
        public async Task<Quiz> InitDefaultQuizQuestions()
        {
            var allQuestions = await Mvx.Resolve<IResourceLoader>().LoadResource<List<QuizzQuestion>>("1.0", "json");

            var firstDate = new DateTime(2019,1,1);

            var newQuiz = new Quiz
            {
                CreatedDate = firstDate.Ticks,
                UpdatedDate = firstDate.Ticks,
                Title = "Identity Theft Quiz",
                QuizzId = InitQuizKey,
                AvailableDate = firstDate,
                Questions = allQuestions.ToList()
            };

            await StoreQuiz(newQuiz);

            return newQuiz;
        }

        /// <summary>
        /// Only tests that some cache entry uses the id as its key, not that the entry is a
        /// question set.
        /// </summary>
        public async Task<bool> IsAvailableQuestions(string quizId)
        {
            var allKeys = await CacheConfig.NormalCache.GetAllKeys();
            return allKeys.Contains(quizId);
        }

        public async Task StoreQuestions(QuizQuestionsSet questions, string quizId)
        {
            await CacheConfig.NormalCache.InsertObject(quizId, questions);
        }

        public async Task StorePastQuizzesIds(List<string> ids)
        {
            await CacheConfig.NormalCache.InsertObject(PastQuizzesKey, ids);
        }

        /// <summary>
        /// Returns an empty list when nothing is stored yet, so SetAvailableDateToQuizzes starts
        /// scheduling from scratch.
        /// </summary>
        public async Task<List<string>> GetPastQuizzesIds()
        {
            try
            {
                var values = await CacheConfig.NormalCache.GetObjects<List<string>>(new[] { QuizzesRepository.PastQuizzesKey });
                var ids = values[QuizzesRepository.PastQuizzesKey];

                return ids;
            }
            catch (Exception ex)
            {
                return new List<string>();
            }
        }
    }
}
