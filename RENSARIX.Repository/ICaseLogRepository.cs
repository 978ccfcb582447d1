/*
 * Declares async lookups for case-log content: questions, categories, actions per id, common
 * contacts by resource name, and a search that groups results by category.
 */
using System.Threading.Tasks;
using System.Collections.Generic;
using RENSARIX.Common.Models;
using System.Threading;

namespace RENSARIX.Repository
{
	public interface ICaseLogRepository
	{
		Task<IEnumerable<CaseLogEntry>> GetQuestions ();

		Task<IEnumerable<CaseLogCategory>> GetNewCaseLog ();

		Task<ContactLinks> GetCommonContacts(string resourceName);

		Task<IEnumerable<CaseLogAction>> GetCaseLogActions (string id);

		Task<IEnumerable<CaseLogCategory>> GetContactsCategories (string id, string subcategoriesId, string contactsActionsListId);

        /// <summary>
        /// The token lets a caller abandon an earlier search when the search string changes.
        /// </summary>
        Task<IEnumerable<SearchResultCategory>> Search(string searchString, CancellationToken cancellationToken);
	}
}
