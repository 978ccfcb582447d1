/*
 * Carries what the next case log screen needs: the category to show, the log entry path built so
 * far, the phone number and its label inherited from ancestor categories, and whether notes are
 * allowed.
 */
using RENSARIX.Common.Models;

namespace RENSARIX.Core.ViewModels
{
    public class CaseLogCategoryInitModel : BaseInitModel
    {
        /// <summary>
        /// Only the category and the entry are required; top-level screens leave the phone fields
        /// null and notes off.
        /// </summary>
        public CaseLogCategoryInitModel(
            CaseLogCategory category,
            UserCaseLogEntry logEntry,
            string parentCategoryPhoneNumber = null,
            string parentCategoryPhoneNumberDisplayName = null,
            bool notesAllowed = false)
        {
            Category = category;
            LogEntry = logEntry;
            ParentCategoryPhoneNumber = parentCategoryPhoneNumber;
            ParentCategoryPhoneNumberDisplayName = parentCategoryPhoneNumberDisplayName;
            IsNotesAllowed = notesAllowed;
        }

        public CaseLogCategory Category { get; set; }

        public UserCaseLogEntry LogEntry { get; set; }

        public string ParentCategoryPhoneNumber { get; set; }

        public string ParentCategoryPhoneNumberDisplayName { get; set; }

        public bool IsNotesAllowed { get; set; }
    }
}
