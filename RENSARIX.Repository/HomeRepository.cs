/*
 * Loads the home item groups once and keeps them. On every call it rewrites the description of the
 * second group with the number of quizzes from GetAvailableQuizzes(true), localised as no new
 * quizzes, a singular or a plural phrase.
 */
using System;
using System.Collections.Generic;
using RENSARIX.Common;
using System.Threading.Tasks;
using Eltalia.MvvmCross.Plugins.ResourceLoader;
using MvvmCross.Platform;
using RENSARIX.Common.Models;
using System.Linq;
using Eltalia.MvvmCross.Plugins.Localization;

namespace RENSARIX.Repository
{
    public class HomeRepository : IHomeRepository
    {
        IEnumerable<HomeItemGroup> HomeItemGroups { get; set; }

        public async Task<IEnumerable<HomeItemGroup>> GetHomeItemGroups()
        {
            if (HomeItemGroups == null)
            {
                HomeItemGroups = await Mvx.Resolve<IResourceLoader>().LoadResource<List<HomeItemGroup>>("homeItemGroups", "json");
            }

            // Resolved at call time, so it only needs to be registered before this method runs.
            var qRepo = Mvx.Resolve<IQuizzesRepository>();
            var count = (await qRepo.GetAvailableQuizzes(true)).ToList().Count;
            // Index 1 is taken as the quiz card, so the groups file needs at least two entries;
            // because the groups are cached, this description persists between calls.
            var quizCard = HomeItemGroups.ToList()[1];
            if (count == 0)
            {
                quizCard.Description = Localization.GetString(StringKey.NoNewQuizzes);
            }
            else
            {
                var plural = Localization.GetString(StringKey.Quiz);
                if (count > 1)
                {
                    plural = Localization.GetString(StringKey.Quizzes);
                }

                // For example, a count of 3 becomes "3 " followed by the localised Quizzes string.
                quizCard.Description = string.Concat(count, " ", plural);
            }

            return HomeItemGroups;
        }

    }
}
