/*
 * Exercises the quiz features end to end: onboarding, Home, the quizzes list, taking a quiz,
 * results, retakes and the avatar. It does this through AppSession commands and a second HostSetup
 * started on the same server and data folder. The later tests call the repositories and Profile
 * directly on built data, to pin down score buckets, the monthly availability dates, score
 * arithmetic and how quizzes move between lists. Answers are worked with the sample quizzes'
 * order: the first counts good, a declined Redeem counts OK and a confirmed Skip counts bad. The
 * helpers choose a region when the state picker shows, answer whole quizzes and read table rows by
 * section.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Eltalia.MvvmCross.Tables;
using MvvmCross.Platform;
using RENSARIX.Common;
using RENSARIX.Common.Models;
using RENSARIX.Core;
using RENSARIX.Core.Models;
using RENSARIX.Core.ViewModels;
using RENSARIX.Host;
using RENSARIX.Repository;
using Xunit;

namespace RENSARIX.Tests
{
    /// <summary>
    /// Onboarding, Home, quizzes, score and avatar, run in the host on the stand-in server's sample
    /// quizzes (quiz-phishing, quiz-cards, quiz-records; answers ordered OK, Redeem, Skip) and the
    /// bundled intro quiz; then the rules those jobs rest on.
    /// </summary>
    public class QuizJobsTests
    {
        // ---- jobs ----

        [Fact]
        public void AppStart_WelcomeFirst_DashboardAfterTutorial_QuizIdOpensQuizzes()
        {
            // A session without tutorialDone starts on the welcome screen.
            using (var s = new AppSession())
            {
                Assert.IsType<WelcomeViewModel>(s.Screen);

                s.Host.Run(() => Mvx.Resolve<IProfile>().IsTutorialCompleted = true);
                // A second host on the same data, started with a quiz id, reads the stored
                // tutorial flag. It puts the dashboard at the bottom of its stack and opens the
                // quizzes list over it.
                var host = StartWithQuizId(s, "quiz-cards", TextWriter.Null);

                Assert.IsType<DashboardViewModel>(host.Presenter.Stack[0]);
                Assert.IsType<QuizzesViewModel>(host.Presenter.Top);
            }
        }

        [Fact]
        public async Task Onboarding_AvatarThenIntroQuizThenResultThenDashboard_NextStartDashboard()
        {
            using (var s = new AppSession())
            {
                s.Do("run ShowAvatarCommand");
                Assert.True(s.ScreenAs<EditAvatarViewModel>().OnBoarding);
                // Chooses the avatar at row 2, which the result later reports as avatar_2.
                s.Do("tap 0 2");
                s.Do("run SaveAvatarCommand");
                // Saving the avatar during onboarding leads to the intro quiz, or first to the
                // state picker when no region is stored.
                ChooseRegion(s);
                Assert.IsType<QuizViewModel>(s.Screen);

                s.Do("tap 0 0");                 // OK: good
                s.Do("row 0 1 NextCommand");
                s.Do("tap 0 1");                 // Redeem, confirmed: good
                s.Do("row 0 1 YesCommand");
                s.Do("tap 0 2");                 // Skip answer: bad
                s.Do("row 0 1 NextCommand");

                var result = ((ITableModelRow<QuizResults>)Rows(s.ScreenAs<QuizResultViewModel>())[0][0]).Model;
                // Two good answers of three is about 0.67, which the assertion puts in Score60_80.
                Assert.Equal(ScoreType.Score60_80, result.ScoreType);
                Assert.Equal("avatar_2", result.AvatarImageName);
                // The intro quiz is the one and only completed quiz, stored under the repository's
                // InitQuizKey.
                Assert.Equal(QuizzesRepository.InitQuizKey, (await Mvx.Resolve<IQuizzesRepository>().GetCompleteQuizzes()).Single().QuizzId);
                s.Do("run QuitCommand");
                Assert.IsType<DashboardViewModel>(s.Host.Presenter.Top);

                // Completing onboarding stored the tutorial flag, so the next launch opens the
                // dashboard with Home as the current screen.
                s.Restart();
                Assert.IsType<DashboardViewModel>(s.Host.Presenter.Top);
                Assert.IsType<HomeViewModel>(s.Screen);
            }
        }

        [Fact]
        public void EditAvatarFromSettings_SaveStoresAndReloadsHome_CloseKeepsIt()
        {
            using (var s = new AppSession(tutorialDone: true))
            {
                // Keeps the Home view model from before the edit, so the check further down proves
                // that this same instance reloaded.
                var home = s.ScreenAs<HomeViewModel>();
                s.Do("run ShowSettingsCommand");
                s.Do("row 0 0 EditAvatarCommand");
                Assert.False(s.ScreenAs<EditAvatarViewModel>().OnBoarding);
                s.Do("tap 0 5");
                s.Do("run SaveAvatarCommand");

                Assert.IsType<SettingsViewModel>(s.Screen);
                // After Save, the Home instance captured before the edit reports avatar_5.
                Assert.Equal("avatar_5", HomeResults(home).AvatarImageName);

                s.Do("row 0 0 EditAvatarCommand");
                s.Do("tap 0 7");
                // Close discards the pick at row 7, so the stored avatar stays avatar_5.
                s.Do("run CloseAvatarCommand");

                Assert.IsType<SettingsViewModel>(s.Screen);
                Assert.Equal("avatar_5", Mvx.Resolve<IAvatarRepository>().GetAvatar().ImageName);
            }
        }

        [Fact]
        public void Home_ShowsScoreAvatarAndQuizCount_ItemsOpenQuizzesVictimScoreInfoSettings()
        {
            using (var s = new AppSession(tutorialDone: true))
            {
                var home = s.ScreenAs<HomeViewModel>();
                var results = HomeResults(home);
                // Before any answers, a fresh profile shows avatar_0 and the lowest bucket,
                // Score0_20.
                Assert.Equal("avatar_0", results.AvatarImageName);
                Assert.Equal(ScoreType.Score0_20, results.ScoreType);
                var items = Rows(home)[1].Cast<ITableModelRow<HomeItemGroup>>().ToList();
                // Available now: the intro quiz and the oldest server quiz; the others come monthly.
                Assert.StartsWith("2 ", items.Single(i => i.Model.HomeItemId == "1.1").Model.Description);

                // Items are found by HomeItemId and not by position, so each tap reaches the
                // intended item whatever the item order.
                s.Do("tap 1 " + items.FindIndex(i => i.Model.HomeItemId == "1.1"));
                Assert.IsType<QuizzesViewModel>(s.Screen);
                s.Do("back");
                s.Do("tap 1 " + items.FindIndex(i => i.Model.HomeItemId == "2.1"));
                Assert.IsType<VictimQuizViewModel>(s.Screen);
                s.Do("back");
                s.Do("tap 0 0");
                Assert.IsType<ScoreInfoViewModel>(s.Screen);
                s.Do("back");
                // Runs ShowInfoCommand on the avatar row; it opens the same score-info screen as
                // tapping that row.
                s.Do("row 0 0 ShowInfoCommand");
                Assert.IsType<ScoreInfoViewModel>(s.Screen);
                s.Do("back");
                s.Do("run ShowSettingsCommand");
                Assert.IsType<SettingsViewModel>(s.Screen);
            }
        }

        [Fact]
        public async Task QuizSync_StoresServerQuizzes_FirstLaunchOutOfDate_RemindersMonthApart()
        {
            using (var s = new AppSession(tutorialDone: true))
            {
                var repo = Mvx.Resolve<IQuizzesRepository>();
                foreach (var id in new[] { "quiz-phishing", "quiz-cards", "quiz-records" })
                {
                    // The sync stores each of the three sample quizzes together with a non-empty
                    // question set.
                    Assert.NotNull(await repo.GetQuizById(id));
                    Assert.NotEmpty((await repo.GetQuestions(id)).Questions);
                }
                Assert.True(Mvx.Resolve<IProfile>().IsOutOfDate);
                // The session's push registration is held by the server state under the host's
                // token and is inactive here.
                Assert.False(s.ServerState.Registrations[s.Host.PushToken].Active);

                var reminders = s.Host.LocalNotification.Reminders;
                var cards = reminders.Single(r => r.QuizId == "quiz-cards").Date;
                var records = reminders.Single(r => r.QuizId == "quiz-records").Date;
                // The two later quizzes get reminders exactly one month apart, cards first, and
                // the first of them lies in the future.
                Assert.Equal(cards.AddMonths(1), records);
                Assert.True(cards > DateTime.Now);
                // The sync finishes without any unhandled exception on the host's UI runner.
                Assert.Empty(s.Host.Ui.UnhandledExceptions);
            }
        }

        [Fact]
        public void QuizzesList_SwitchesGroups_OpensAvailableStartedAndCompleteQuizzes()
        {
            using (var s = new AppSession(tutorialDone: true))
            {
                s.Do("tap 1 1");
                var quizzes = s.ScreenAs<QuizzesViewModel>();
                // Two quizzes are available now, the intro and the oldest server quiz; QuizIds
                // lists them in that order.
                Assert.Equal(2, quizzes.QuizzesInfo.AvailableCount);
                Assert.Equal(new[] { "intro", "quiz-phishing" }, QuizIds(quizzes));

                s.Do("tap 1 1");                 // quiz-phishing
                // quiz-phishing is the first quiz opened in this session, so the state picker
                // shows first and ChooseRegion picks a state.
                ChooseRegion(s);
                s.Do("run QuitCommand");         // quit before answering anything
                // Button 2 confirms the quit, which leaves quiz-phishing started but unanswered.
                s.Do("answer 2");
                s.Do("tap 1 0");                 // intro
                AnswerAll(s);
                s.Do("run QuitCommand");         // back from the result

                // Quitting the result returns to the same list instance, now switched to the
                // Complete group.
                Assert.Same(quizzes, s.Screen);
                Assert.Equal(SelectedQuizzes.Complete, quizzes.QuizzesInfo.SelectedQuizzes);
                Assert.Equal(new[] { "intro" }, QuizIds(quizzes));
                // With one of the two available quizzes complete, Progress reads 0.5.
                Assert.Equal(0.5f, quizzes.QuizzesInfo.Progress);
                s.Do("tap 1 0");
                Assert.IsType<QuizResultViewModel>(s.Screen);
                s.Do("back");

                s.Do("run ShowStartedCommand");
                // The started group holds the quit quiz, and tapping it reopens the quiz screen.
                Assert.Equal(new[] { "quiz-phishing" }, QuizIds(quizzes));
                s.Do("tap 1 0");
                Assert.IsType<QuizViewModel>(s.Screen);
            }
        }

        [Fact]
        public async Task TakeQuiz_QuestionsFromServer_EachAnswerKind_SkipAndQuit_ResultAndComplete()
        {
            using (var s = new AppSession(tutorialDone: true))
            {
                // Not cached, as for a quiz announced by a push: the questions come from /getquizzes.
                s.Host.Run(() => CacheConfig.NormalCache.InvalidateObject<QuizQuestionsSet>("quiz-phishing"));
                s.Do("tap 1 1");
                s.Do("tap 1 1");
                Assert.IsType<SettingsViewModel>(s.Screen);     // region not chosen yet: the state picker
                ChooseRegion(s);
                var quiz = s.ScreenAs<QuizViewModel>();
                // The sample quiz has three questions.
                Assert.Equal(3, quiz.StepsCount);

                s.Do("tap 0 0");                 // OK
                // A second tap on the answer already shown changes nothing, as the final counts
                // show: one good, one OK, one bad.
                s.Do("tap 0 0");                 // tapping the shown answer again changes nothing
                s.Do("row 0 1 NextCommand");
                s.Do("tap 0 1");                 // Redeem, declined: OK
                s.Do("row 0 1 NoCommand");
                s.Do("run QuitCommand");
                // Button 1 is Close, so neither the quit alert nor the skip alert leaves the quiz.
                s.Do("answer 1");                // Close
                s.Do("run SkipCommand");
                s.Do("answer 1");                // Close
                Assert.Same(quiz, s.Screen);
                // CurrentStep counts from 0, so 2 is the third and last question.
                Assert.Equal(2, quiz.CurrentStep);
                s.Do("run SkipCommand");
                // Button 2 confirms the skip, which counts bad and ends the quiz.
                s.Do("answer 2");                // Skip: bad

                var result = s.ScreenAs<QuizResultViewModel>();
                var done = ((ITableModelRow<Quiz>)Rows(result)[0][1]).Model;
                Assert.Equal(new[] { 1, 1, 1 }, new[] { done.GoodAnswersCount, done.OKAnswersCount, done.BadAnswersCount });
                // One good answer of three is about 0.33, which lands in Score20_40; the ten-point
                // bucket test below puts 0.3 and 0.4 in the same bucket.
                Assert.Equal(ScoreType.Score20_40, ((ITableModelRow<QuizResults>)Rows(result)[0][0]).Model.ScoreType);
                Assert.Equal("quiz-phishing", (await Mvx.Resolve<IQuizzesRepository>().GetCompleteQuizzes()).Single().QuizzId);
            }
        }

        [Fact]
        public void QuizResult_ScoreFromCounts_RetakeReturnsQuizToAvailableAtFirstQuestion()
        {
            using (var s = new AppSession(tutorialDone: true))
            {
                s.Do("tap 1 1");
                var quizzes = s.ScreenAs<QuizzesViewModel>();
                s.Do("tap 1 0");                 // intro
                ChooseRegion(s);
                AnswerAll(s);                    // all OK answers

                var result = s.ScreenAs<QuizResultViewModel>();
                var score = ((ITableModelRow<QuizResults>)Rows(result)[0][0]).Model;
                // Three first answers all count good, so the score is exactly 1 and the bucket is
                // Score80_100.
                Assert.Equal(1f, score.Score);
                Assert.Equal(ScoreType.Score80_100, score.ScoreType);

                // Retake returns to the same quizzes list; the intro is then back under Available
                // and reopens at step 0.
                s.Do("row 0 1 RetakeQuizCommand");
                Assert.Same(quizzes, s.Screen);
                s.Do("run ShowAvailableCommand");
                Assert.Contains("intro", QuizIds(quizzes));
                s.Do("tap 1 0");
                Assert.Equal(0, s.ScreenAs<QuizViewModel>().CurrentStep);
            }
        }

        [Fact]
        public async Task QuizResult_RetakeTappedTwice_ResetsTheQuizOnce_NoCrash()
        {
            using (var s = new AppSession(tutorialDone: true))
            {
                s.Do("tap 1 1");
                s.Do("tap 1 0");                 // intro
                ChooseRegion(s);
                AnswerAll(s);

                // Section 0, row 1 of the result holds the quiz row with the retake command.
                var row = (ActionHomeAvatarRow<Quiz>)Rows(s.ScreenAs<QuizResultViewModel>())[0][1];
                // Both executions run in one Host.Run with nothing in between, as a double tap
                // would.
                s.Host.Run(() => { row.RetakeQuizCommand.Execute(); row.RetakeQuizCommand.Execute(); }); // a double tap

                Assert.Empty(s.Host.Ui.UnhandledExceptions);
                Assert.Empty(await Mvx.Resolve<IQuizzesRepository>().GetCompleteQuizzes());
                // After two retakes the intro is absent from the complete list and available
                // exactly once.
                Assert.Single(await Mvx.Resolve<IQuizzesRepository>().GetAvailableQuizzes(), q => q.QuizzId == QuizzesRepository.InitQuizKey);
            }
        }

        [Fact]
        public async Task ScoreInfo_ListsTheGroupsWithTheUsersOwnTypeAsHeader_AndCloses()
        {
            using (var s = new AppSession(tutorialDone: true))
            {
                var type = HomeResults(s.ScreenAs<HomeViewModel>()).ScoreType;
                s.Do("run ShowScoreInfoCommand");
                var rows = Rows(s.ScreenAs<ScoreInfoViewModel>())[0];

                // Row 0 is the header row and carries the same score type that Home showed.
                var header = Assert.IsType<ActionScoreInfoHeaderRow<ScoreInfo>>(rows[0]);
                Assert.Equal(type, header.Model.ScoreType);
                // The section holds the header plus one row for each stored score-info group.
                Assert.Equal((await Mvx.Resolve<IScoreInfoRepository>().GetScoreInfoGroups()).Count() + 1, rows.Count);
                s.Do("row 0 0 CloseCommand");
                Assert.IsType<HomeViewModel>(s.Screen);
            }
        }

        [Fact]
        public void DataPushOfANewQuiz_ShowsTheBanner_ListsIt_HomeStillShows()
        {
            using (var s = new AppSession(tutorialDone: true))
            {
                // Do returns the output of the command, and the push output contains a banner
                // line.
                Assert.Contains("[banner]", s.Do("push quizId=quiz-new quizDescription=New scams createdDate=1795858200000"));
                s.Do("tap 1 1");                 // Home: Quizzes
                // The pushed quiz is listed in section 1 of the quizzes list.
                Assert.Contains(Rows(s.ScreenAs<QuizzesViewModel>())[1], r => ((ITableModelRow<Quiz>)r).Model.QuizzId == "quiz-new");
            }
        }

        [Fact]
        public void QuizQueue_QuizAnnouncedDuringOnboardingIsAnnouncedOnceAfterIt()
        {
            using (var s = new AppSession())
            {
                // One StringWriter collects everything the second host writes, so the banner lines
                // can be counted afterwards.
                var output = new StringWriter();
                var host = StartWithQuizId(s, "quiz-cards", output);
                // Commands go to the second host through its own CommandInterpreter, because s
                // drives the first host.
                var commands = new CommandInterpreter(host, output);
                var queue = Mvx.Resolve<IQuizQueue>();

                // The welcome screen leaves the queued quiz in the queue.
                Assert.True(queue.HasQuizzes);                   // Welcome keeps it
                commands.Execute("run ShowAvatarCommand");
                commands.Execute("run SaveAvatarCommand");       // the state picker is the first screen that announces
                Assert.False(queue.HasQuizzes);
                // The state picker empties the queue and writes exactly one banner line.
                Assert.Single(output.ToString().Split('\n'), l => l.StartsWith("[banner]"));
                commands.Execute("tap 1 0");
                // A later tap writes no second banner, so the quiz is announced once.
                Assert.Single(output.ToString().Split('\n'), l => l.StartsWith("[banner]"));
            }
        }

        // ---- rules ----

        [Fact]
        public void ScoreType_NoScoreBeforeTutorial_ThenBucketsOfTwenty()
        {
            using (var s = new AppSession())
            {
                var profile = Mvx.Resolve<IProfile>();
                // Before the tutorial is completed, even a 0.9 score maps to NoScore.
                Assert.Equal(ScoreType.NoScore, profile.GetScoreType(0.9f));

                profile.IsTutorialCompleted = true;
                // Only these ten points are checked. Each bucket holds its two tested ends, for
                // example 0.2 is still Score0_20 while 0.3 is Score20_40.
                var expected = new Dictionary<float, ScoreType>
                {
                    { 0f, ScoreType.Score0_20 }, { 0.2f, ScoreType.Score0_20 },
                    { 0.3f, ScoreType.Score20_40 }, { 0.4f, ScoreType.Score20_40 },
                    { 0.5f, ScoreType.Score40_60 }, { 0.6f, ScoreType.Score40_60 },
                    { 0.7f, ScoreType.Score60_80 }, { 0.8f, ScoreType.Score60_80 },
                    { 0.9f, ScoreType.Score80_100 }, { 1f, ScoreType.Score80_100 },
                };
                foreach (var pair in expected)
                {
                    Assert.Equal(pair.Value, profile.GetScoreType(pair.Key));
                }
            }
        }

        [Fact]
        public void GetNextAvailableDate_IsTheFirstMonthlyStepFromFirstLaunchNotBeforeNow()
        {
            // Builds Profile directly with both constructor arguments null; the method under test
            // works only on the two dates passed in.
            var profile = new Profile(null, null);
            var first = new DateTime(2027, 3, 10, 9, 0, 0);

            // A time before or equal to the first launch gives the first launch itself.
            Assert.Equal(first, profile.GetNextAvailableDate(first, first.AddDays(-3)));
            Assert.Equal(first, profile.GetNextAvailableDate(first, first));
            // Any time after a step moves to the next whole month step: one minute late gives +1
            // month, and two months and a day late gives +3 months.
            Assert.Equal(first.AddMonths(1), profile.GetNextAvailableDate(first, first.AddMinutes(1)));
            Assert.Equal(first.AddMonths(3), profile.GetNextAvailableDate(first, first.AddMonths(2).AddDays(1)));
        }

        [Fact]
        public async Task SetAvailableDateToQuizzes_FirstLaunchOneNow_ThenOnePerMonthFromTheNextDate()
        {
            using (var s = new AppSession())
            {
                var repo = Mvx.Resolve<IQuizzesRepository>();
                var first = new DateTime(2027, 3, 10, 9, 0, 0);
                var old = new DateTime(2026, 1, 1);
                // The quizzes are stored out of order, c, a, b; all carry an old date that the
                // call replaces.
                await repo.StoreQuizzes(new List<Quiz>
                {
                    new Quiz { QuizzId = "c", CreatedDate = 3, AvailableDate = old },
                    new Quiz { QuizzId = "a", CreatedDate = 1, AvailableDate = old },
                    new Quiz { QuizzId = "b", CreatedDate = 2, AvailableDate = old },
                });

                var dates = (await repo.SetAvailableDateToQuizzes(first, first)).ToDictionary(q => q.QuizzId, q => q.AvailableDate);
                // Dates follow CreatedDate and not storage order: a, created first, is available
                // at the first launch, then b and c one month apart.
                Assert.Equal(new[] { first, first.AddMonths(1), first.AddMonths(2) }, new[] { dates["a"], dates["b"], dates["c"] });

                // A later launch: "a" stays where it was, the rest follow monthly from the next date.
                await repo.StoreQuiz(new Quiz { QuizzId = "d", CreatedDate = 4, AvailableDate = old });
                var next = first.AddMonths(1);
                // Here now is one month after the first launch. a keeps its earlier date, b is due
                // at now, and c and d follow monthly from it.
                dates = (await repo.SetAvailableDateToQuizzes(next, first)).ToDictionary(q => q.QuizzId, q => q.AvailableDate);
                Assert.Equal(new[] { first, next, next.AddMonths(1), next.AddMonths(2) }, new[] { dates["a"], dates["b"], dates["c"], dates["d"] });

                // Two months on, "b" is due and keeps its date; "c" and "d" follow from the new date.
                var later = first.AddMonths(2);
                dates = (await repo.SetAvailableDateToQuizzes(later, first)).ToDictionary(q => q.QuizzId, q => q.AvailableDate);
                // At two months, b's date of next is already reached and stays; c gets now and d a
                // month later. a is not checked here.
                Assert.Equal(new[] { next, later, later.AddMonths(1) }, new[] { dates["b"], dates["c"], dates["d"] });
            }
        }

        [Fact]
        public async Task Scores_TotalIsGoodAnswersOverQuestionsOfAvailableStartedAndCompleteQuizzes_PerQuizIsItsOwn_ZeroForAnUnknownIdOrNoStoredQuestions()
        {
            using (var s = new AppSession())
            {
                var repo = Mvx.Resolve<IQuizzesRepository>();
                var past = DateTime.Now.AddDays(-1);
                await repo.StoreQuizzes(new List<Quiz>
                {
                    new Quiz { QuizzId = "started", AvailableDate = past, Questions = Questions(4) },
                    new Quiz { QuizzId = "complete", AvailableDate = past, Questions = Questions(2) },
                    new Quiz { QuizzId = "open", AvailableDate = past, Questions = Questions(5) },
                    new Quiz { QuizzId = "future", AvailableDate = DateTime.Now.AddMonths(1), Questions = Questions(6) },
                });
                // Marks "started" as started with one good answer, so its score is 1 of its 4
                // questions.
                repo.StartQuizz(new Quiz { QuizzId = "started", GoodAnswersCount = 1 });
                repo.CompleteQuizz(new Quiz { QuizzId = "complete", GoodAnswersCount = 2 });
                // As a pushed quiz is stored: no questions until it is opened.
                await repo.StoreQuiz(new Quiz { QuizzId = "pushed", AvailableDate = past });

                // The intro quiz (3 questions) is added as available; "future" is not counted yet.
                Assert.Equal(3f / (4 + 2 + 5 + 3), await repo.GetTotalScore(), 5);
                Assert.Equal(0.25f, await repo.GetScoreForQuiz("started"));
                Assert.Equal(1f, await repo.GetScoreForQuiz("complete"));
                // Both an unknown id and a quiz without stored questions score 0.
                Assert.Equal(0f, await repo.GetScoreForQuiz("no-such-quiz"));
                Assert.Equal(0f, await repo.GetScoreForQuiz("pushed"));
            }
        }

        [Fact]
        public async Task CompleteAndRetake_MoveTheQuizBetweenListsAndResetItsProgress()
        {
            using (var s = new AppSession())
            {
                var repo = Mvx.Resolve<IQuizzesRepository>();
                await repo.StoreQuizzes(new List<Quiz> { new Quiz { QuizzId = "other", AvailableDate = DateTime.Now.AddDays(-1) } });
                // Not in the stored list, as the intro quiz once the server's list replaced it.
                var quiz = new Quiz { QuizzId = "gone", AvailableDate = DateTime.Now.AddDays(-1), CurrentStep = 2, GoodAnswersCount = 2, BadAnswersCount = 1 };

                repo.StartQuizz(quiz);
                repo.CompleteQuizz(quiz);
                // Completing moves the quiz out of the started list and into the complete list,
                // even though it was never stored.
                Assert.Empty(await repo.GetStartedQuizzes());
                Assert.Equal("gone", (await repo.GetCompleteQuizzes()).Single().QuizzId);

                repo.ResetCompletedQuiz("gone");
                Assert.Empty(await repo.GetCompleteQuizzes());
                var again = (await repo.GetAvailableQuizzes()).Single(q => q.QuizzId == "gone");
                // ResetCompletedQuiz puts it back among the available quizzes with its step and
                // all three counts at 0.
                Assert.Equal(new[] { 0, 0, 0, 0 }, new[] { again.CurrentStep, again.GoodAnswersCount, again.OKAnswersCount, again.BadAnswersCount });
            }
        }

        // ---- helpers ----

        /// <summary>The state picker a quiz opens while no region is chosen: choose the first.</summary>
        private static void ChooseRegion(AppSession s)
        {
            // Does nothing when any other screen shows, so callers use it whether or not a region
            // is stored.
            if (s.Screen is SettingsViewModel)
            {
                s.Do("tap 1 0");
            }
        }

        /// <summary>Answers every question of the open quiz with its first answer.</summary>
        private static void AnswerAll(AppSession s)
        {
            // The cap of 20 rounds ends the loop should the quiz screen never close; it also stops
            // as soon as the result or another screen replaces the quiz.
            for (var i = 0; i < 20 && s.Screen is QuizViewModel; i++)
            {
                s.Do("tap 0 0");
                s.Do("row 0 1 NextCommand");
            }
        }

        /// <summary>Starts the app again on the session's data as from a new-quiz notification (host option --quiz).</summary>
        private static HostSetup StartWithQuizId(AppSession s, string quizId, TextWriter output)
        {
            // Shares the session's server and data folder, so the new host reads everything the
            // first session stored.
            var host = new HostSetup(new HostOptions { Server = s.ServerAddress, DataFolder = s.DataFolder, QuizId = quizId }, output);
            host.Start();
            return host;
        }

        private static List<List<ITableRow>> Rows(BaseTableViewModel viewModel)
        {
            // Copies every section's rows into lists, so callers can index by section and row.
            return viewModel.TableSource.Sections.Select(section => section.Rows.ToList()).ToList();
        }

        private static QuizResults HomeResults(HomeViewModel home)
        {
            // Home's section 0, row 0 is the avatar row with the score results.
            return ((ActionHomeAvatarRow<QuizResults>)Rows(home)[0][0]).Model;
        }

        private static List<string> QuizIds(QuizzesViewModel quizzes)
        {
            // Section 1 of the quizzes list holds the quizzes of the selected group.
            return Rows(quizzes)[1].Cast<ITableModelRow<Quiz>>().Select(r => r.Model.QuizzId).ToList();
        }

        private static List<QuizzQuestion> Questions(int count)
        {
            // Makes count questions with ids q0, q1 and so on; only the ids are set, which is
            // enough for the question counts used in the scores.
            return Enumerable.Range(0, count).Select(i => new QuizzQuestion { Id = "q" + i }).ToList();
        }
    }
}
