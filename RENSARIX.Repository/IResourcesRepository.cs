/*
 * Declares one async read of all resource links.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using RENSARIX.Common.Models;

namespace RENSARIX.Repository
{
	public interface IResourcesRepository
	{
		Task<IEnumerable<ResourceLink>> GetResources ();
	}
}
