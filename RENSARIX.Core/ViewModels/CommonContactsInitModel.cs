/*
 * Holds a list of contact list ids; the list passed in is stored as given, not copied.
 */
using System.Collections.Generic;
using RENSARIX.Common.Models;

namespace RENSARIX.Core.ViewModels
{
    public class CommonContactsInitModel : BaseInitModel
    {
        public List<string> ContactsListIds { get; set; }

        public CommonContactsInitModel(List<string> contactsListIds)
        {
            ContactsListIds = contactsListIds;
        }
    }
}
