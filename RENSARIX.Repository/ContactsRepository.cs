/*
 * Reads the contact list from the bundled contacts JSON through the injected resource loader on
 * every call and picks the RENSARIX-type contact from it.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using Eltalia.MvvmCross.Plugins.ResourceLoader;
using RENSARIX.Common.Models;

namespace RENSARIX.Repository
{
    public class ContactsRepository : IContactsRepository
    {
        private IResourceLoader _resourceLoader;

        public ContactsRepository(IResourceLoader resourceLoader)
        {
            _resourceLoader = resourceLoader;
        }

        public async Task<IEnumerable<ContactLink>> GetContacts()
        {
            return await _resourceLoader.LoadResource<List<ContactLink>>("contacts", "json");
        }

        public async Task<ContactLink> GetRensarixContact()
        {
            var contacts = await GetContacts();
            // First throws InvalidOperationException when no contact has ContactType.RENSARIX.
            return contacts.First(contact => (contact.ContactType == ContactType.RENSARIX));
        }
    }
}
