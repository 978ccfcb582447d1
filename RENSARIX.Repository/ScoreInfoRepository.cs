/*
 * Loads the score info groups from the "scoreInfoGroups" JSON resource through the resource loader
 * resolved from Mvx on first request, then keeps that list in memory for later calls.
 */
using Eltalia.MvvmCross.Plugins.ResourceLoader;
using RENSARIX.Common.Models;

using System.Collections.Generic;
using System.Threading.Tasks;
using MvvmCross.Platform;

namespace RENSARIX.Repository
{
    public class ScoreInfoRepository : IScoreInfoRepository
    {
        private IEnumerable<ScoreInfo> ScoreInfoGroups { get; set; }

        public async Task<IEnumerable<ScoreInfo>> GetScoreInfoGroups()
        {
            // A null result leaves the property empty, so the next call loads the resource again.
            if (ScoreInfoGroups == null) {
                ScoreInfoGroups = await Mvx.Resolve<IResourceLoader>().LoadResource<List<ScoreInfo>>("scoreInfoGroups", "json");
            }
            return ScoreInfoGroups;
        }
    }
}
