/*
 * Declares async reads of all contact links and a single distinguished contact.
 */
using System.Threading.Tasks;
using System.Collections.Generic;
using RENSARIX.Common.Models;

namespace RENSARIX.Repository
{
	public interface IContactsRepository
	{
		Task<IEnumerable<ContactLink>> GetContacts ();
		Task<ContactLink> GetRensarixContact ();
	}
}
