/*
 * Serves question groups and single questions from the questionGroups and questions JSON
 * resources. Each resource is loaded on first use and kept in memory for later calls.
 */
using System;
using RENSARIX.Common.Models;
using System.Collections.Generic;
using MvvmCross.Platform;
using System.Threading.Tasks;
using Eltalia.MvvmCross.Plugins.ResourceLoader;
using System.Linq;

namespace RENSARIX.Repository
{
    public class QuestionsRepository : IQuestionsRepository
    {
        IEnumerable<QuestionGroup> QuestionGroups { get; set; }
        IEnumerable<Question> Questions { get; set; }

        public async Task<IEnumerable<QuestionGroup>> GetQuestionGroups()
        {
            if (QuestionGroups == null)
            {
                QuestionGroups = await Mvx.Resolve<IResourceLoader>().LoadResource<List<QuestionGroup>>("questionGroups", "json");
            }

            return QuestionGroups;
        }   
        public async Task<Question> GetQuestion(string questionId)
        {
            // Null, empty or whitespace ids throw ArgumentNullException before anything is loaded.
            if (string.IsNullOrWhiteSpace(questionId))
            {
                throw new ArgumentNullException("questionId");
            }

            if (Questions == null)
            {
                Questions = await Mvx.Resolve<IResourceLoader>().LoadResource<List<Question>>("questions", "json");
            }

            // Matches Id exactly and case-sensitively; First throws InvalidOperationException when
            // no question matches.
            return Questions.First(q => q.Id == questionId);
        }

    }
}
