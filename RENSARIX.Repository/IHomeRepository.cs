/*
 * Declares one async read returning home screen items grouped.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using RENSARIX.Common.Models;

namespace RENSARIX.Repository
{
	public interface IHomeRepository
	{
		Task<IEnumerable<HomeItemGroup>> GetHomeItemGroups ();
	}
}
