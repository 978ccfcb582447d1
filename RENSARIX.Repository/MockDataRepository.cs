/*
 * Builds fixed sample quiz data: one quiz whose questions come from a bundled JSON resource, and
 * one placeholder question.
 */
using System;
using RENSARIX.Common.Models;
using Eltalia.MvvmCross.Plugins.ResourceLoader;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Reactive.Linq;
using MvvmCross.Platform;


namespace RENSARIX.Repository
{
    public static class MockDataRepository
    {
        public async static Task<Quiz> GetMockQuiz()
        {

            // Resolves the resource loader from the MvvmCross container, so a loader must be
            // registered before this runs, and deserializes the testquiz json resource into the
            // question list.
            var qs = (await Mvx.Resolve<IResourceLoader>()
                .LoadResource<List<QuizzQuestion>>("testquiz", "json"));
            
            var quiz = new Quiz() {
                CreatedDate = 0,
                UpdatedDate = 0,
                Description = "This is a mock Quiz",
                QuizzId = "1",
                AvailableDate = new DateTime(),
                Questions =  qs
            };
            return quiz;
           
        }

        public static QuizzQuestion GetMockQuizzQuestion()
        {
            // Id is left empty, and no fields other than these three are set.
            return new QuizzQuestion()
            {
                Id = "",
                Title = "Mock Question",
                Description = "Mock Description",
            };
        }

    }
}
