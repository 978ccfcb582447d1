/*
 * Loads the resource links from the bundled resources JSON on every call, with no caching, through
 * the loader resolved from MvvmCross.
 */
using System;
using System.Collections.Generic;
using Eltalia.MvvmCross.Plugins.ResourceLoader;
using RENSARIX.Common.Models;
using MvvmCross.Platform;
using System.Threading.Tasks;

namespace RENSARIX.Repository
{
    public class ResourcesRepository : IResourcesRepository
    {
        public async Task<IEnumerable<ResourceLink>> GetResources()
        {
            return await Mvx.Resolve<IResourceLoader>().LoadResource<List<ResourceLink>>("resources", "json");
        }
    }
}
