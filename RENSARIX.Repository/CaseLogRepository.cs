/*
 * Builds the case-log category tree from bundled JSON resources and serves questions, actions,
 * contact links and a title search over it. GetNewCaseLog loads the top-level categories, then
 * LoadSubcategories walks the tree recursively, grafting in contact categories from
 * GetContactsCategories, which in turn attach shared subcategories from GetSubCategories.
 * Contacts, subcategories, actions and the flattened search list are cached in instance fields, so
 * repeated calls hand out and further mutate the same objects. Search flattens the tree once into
 * entries that carry a comma-separated index path.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using Eltalia.MvvmCross.Plugins.ResourceLoader;
using RENSARIX.Common.Models;
using MvvmCross.Platform;
using System.Threading;
using System.Linq;

namespace RENSARIX.Repository
{
    public class CaseLogRepository : ICaseLogRepository
    {
        /// <summary>
        /// Filled on the first call to GetCaseLogActions with a non-empty id, then reused.
        /// </summary>
        private List<CaseLogActions> _caseLogActionsLists;
        /// <summary>
        /// Built on the first Search call; each entry pairs a category with its index path in the
        /// tree.
        /// </summary>
        private List<SearchResultCategory> _flattenedCategories;
        /// <summary>
        /// Contact category lists keyed by ContactsListId; these cached lists are the objects
        /// returned to callers and later mutated.
        /// </summary>
        private Dictionary<string, List<CaseLogCategory>> _contactsCategories = new Dictionary<string, List<CaseLogCategory>>();
        /// <summary>
        /// Subcategory lists keyed by their Id, all filled from the single caseLogSubcategories
        /// file.
        /// </summary>
        private Dictionary<string, List<CaseLogCategory>> _subCategories = new Dictionary<string, List<CaseLogCategory>>();

        /// <summary>
        /// Reads the caseLog resource on every call, without caching.
        /// </summary>
        public async Task<IEnumerable<CaseLogEntry>> GetQuestions()
        {
            return await Mvx.Resolve<IResourceLoader>().LoadResource<List<CaseLogEntry>>("caseLog", "json");
        }

        /// <summary>
        /// The category file is reloaded on each call, but grafted contact lists come from the
        /// instance cache, so every tree built by this instance shares the same contact objects.
        /// </summary>
        public async Task<IEnumerable<CaseLogCategory>> GetNewCaseLog()
        {
            var categories = await Mvx.Resolve<IResourceLoader>().LoadResource<List<CaseLogCategory>>("caseLogCategories", "json");

            foreach (var category in categories)
            {
                //This loads the contacts and subcategories
                await LoadSubcategories(category);
            }

            return categories;
        }

        /// <summary>
        /// Contacts are appended to category.Categories before the loop, so the depth-first
        /// recursion also descends into the newly added contact categories and their grafted
        /// subcategories.
        /// </summary>
        private async Task LoadSubcategories(CaseLogCategory category)
        {
            if (category.ContactsListId != null)
            {
                //load all the contacts
                var contactList = await GetContactsCategories(category.ContactsListId, category.SubcategoriesListId, category.ContactsActionsListId);
                if (contactList.Count() > 0)
                {
                    category.Categories.AddRange(contactList);
                }
            }
            foreach (var subCat in category.Categories)
            {
                //don't load subcat, load subcat's subcategories
                await LoadSubcategories(subCat);
            }
        }

        /// <summary>
        /// Builds a new ContactLinks with the same title: links that have a URL are copied as they
        /// are, links without one but with a ContactsListId are replaced by the entries of that
        /// list, and links with neither are dropped.
        /// </summary>
        public async Task<ContactLinks> GetCommonContacts(string resourceName)
        {
            var resourceLoader = Mvx.Resolve<IResourceLoader>();
            var contactLinks = await resourceLoader.LoadResource<ContactLinks>(resourceName, "json");
            var newContactLinks = new ContactLinks() { Title = contactLinks.Title };

            foreach (var link in contactLinks.Links)
            {
                if (string.IsNullOrEmpty(link.LinkUrl))
                {
                    if (!string.IsNullOrEmpty(link.ContactsListId))
                    {
                        //load all the contacts that are in the file, but not a subheading
                        var contacts = await resourceLoader.LoadResource<ContactLinks>(link.ContactsListId, "json");
                        if (contacts != null)
                        {
                            foreach (var contact in contacts.Links)
                            {
                                // Prefixes with the parent link's title, e.g. parent "Group" and
                                // entry "Item" give "Group - Item".
                                contact.Title = link.Title + " - " + contact.Title;
                                newContactLinks.Links.Add(contact);
                            }
                        }
                    }
                }
                else
                {
                    newContactLinks.Links.Add(link);
                }
            }

            return newContactLinks;
        }

        /// <summary>
        /// Returns the actions of the first CaseLogActions whose Id equals id; a null, empty or
        /// unknown id yields an empty list.
        /// </summary>
        public async Task<IEnumerable<CaseLogAction>> GetCaseLogActions(string id)
        {
            if (!string.IsNullOrEmpty(id))
            {
                if (_caseLogActionsLists == null)
                {
                    _caseLogActionsLists = await MvvmCross.Platform.Mvx.Resolve<IResourceLoader>().LoadResource<List<CaseLogActions>>("caseLogActions", "json");
                }
                if (_caseLogActionsLists.Any(x => x.Id.Equals(id)))
                {
                    return _caseLogActionsLists.First(x => x.Id.Equals(id)).Actions;
                }
            }
            return new List<CaseLogAction>();
        }

        /// <summary>
        /// Returns the cached contact categories for id after stamping them. With a
        /// subcategoriesId, the shared subcategories get contactsActionsListId as their ActionsId
        /// and are appended to each contact; without one, the contacts themselves get that
        /// ActionsId. A null or empty id yields an empty list.
        /// </summary>
        public async Task<IEnumerable<CaseLogCategory>> GetContactsCategories(string id, string subcategoriesId, string contactsActionsListId)
        {
            if (!string.IsNullOrEmpty(id))
            {
                if (!_contactsCategories.ContainsKey(id))
                {
                    var contacts = await MvvmCross.Platform.Mvx.Resolve<IResourceLoader>().LoadResource<CaseLogCategory>(id, "json");
                    _contactsCategories.Add(id, contacts.Categories);
                }

                if (_contactsCategories.ContainsKey(id))
                {
                    var contactsList = _contactsCategories[id];

                    if (!string.IsNullOrEmpty(subcategoriesId))
                    {
                        var subCategories = await GetSubCategories(subcategoriesId);
                        // These subcategory objects come from the shared cache, so the most recent
                        // contactsActionsListId assigned here applies wherever they are attached.
                        foreach (var category in subCategories)
                        {
                            category.ActionsId = contactsActionsListId;
                        }

                        foreach (var cat in contactsList)
                        {
                            // Except skips subcategories the contact already holds under the
                            // type's equality, so repeated calls for the same id do not duplicate
                            // them.
                            cat.Categories.AddRange(subCategories.Except(cat.Categories));
                        }

                    }
                    else
                    {
                        foreach (var category in contactsList)
                        {
                            category.ActionsId = contactsActionsListId;
                        }
                    }

                    return contactsList;
                }
            }
            return new List<CaseLogCategory>();
        }

        /// <summary>
        /// On a miss, reads the whole caseLogSubcategories file and caches every list by its Id,
        /// keeping the first one on duplicate Ids. An id that is still absent afterward yields an
        /// empty list, and each later request for it reloads the file.
        /// </summary>
        private async Task<IEnumerable<CaseLogCategory>> GetSubCategories(string id)
        {
            if (!string.IsNullOrEmpty(id))
            {
                if (!_subCategories.ContainsKey(id))
                {
                    var subCategoryLists = await MvvmCross.Platform.Mvx.Resolve<IResourceLoader>().LoadResource<List<CaseLogCategory>>("caseLogSubcategories", "json");
                    foreach (var item in subCategoryLists)
                    {
                        if (!_subCategories.ContainsKey(item.Id)) _subCategories.Add(item.Id, item.Categories);
                    }
                }

                if (_subCategories.ContainsKey(id))
                {
                    return _subCategories[id];
                }      
            }
            return new List<CaseLogCategory>();
        }

        /// <summary>
        /// Cancellation is checked once, at entry. Matching lowercases both title and search text
        /// and tests for a substring, and the filter runs lazily when the caller enumerates the
        /// result.
        /// </summary>
        public async Task<IEnumerable<SearchResultCategory>> Search(string searchString, CancellationToken cancellationToken)
		{
			cancellationToken.ThrowIfCancellationRequested();

			if (_flattenedCategories == null)
			{
                // Builds a fresh tree through GetNewCaseLog, so contact and subcategory grafting
                // is included in the search.
                var cats = (await GetNewCaseLog()).ToList();
                _flattenedCategories = new List<SearchResultCategory>();
                // Each top-level category starts its path with its own index, e.g. the third one
                // gets "2".
                for (var i = 0; i < cats.Count; i++)
                {
                    var category = cats[i];
                    FlattenCategories(category, string.Empty, i);
                }
			}

			return _flattenedCategories.Where(x => x.Category.Title.ToLower().Contains(searchString.ToLower()));
        }

        /// <summary>
        /// Adds the category with its path, then recurses into its children unless it is marked as
        /// a search leaf. Example: child 1 of top-level 2 gets "2,1", and that child's child 0 gets
        /// "2,1,0".
        /// </summary>
        private void FlattenCategories(CaseLogCategory currentCategory, string currentPosition, int nextPosition)
		{
            // A comma is inserted only when a prefix already exists, so top-level paths have no
            // leading comma.
            currentPosition = currentPosition + (!string.IsNullOrEmpty(currentPosition) ? "," : string.Empty) + nextPosition;

            _flattenedCategories.Add(new SearchResultCategory { Category = currentCategory, IndexString = currentPosition });

            if (!currentCategory.IsLeafSearchCategory && currentCategory.Categories.Count > 0)
            {
                for (int i = 0; i < currentCategory.Categories.Count; i++)
                {
                    var category = currentCategory.Categories[i];
                    FlattenCategories(category, currentPosition, i);
                }
            }
		}
    }
}
