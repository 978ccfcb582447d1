/*
 * Shows a contact page as a table: a fixed, non-selectable text section followed by one row per
 * contact link from the repository. Selecting a contact either dials it or opens it in the
 * browser, depending on its type.
 */
using System;
using System.Linq;
using MvvmCross.Plugins.PhoneCall;
using MvvmCross.Plugins.WebBrowser;
using Eltalia.MvvmCross.Tables;
using Eltalia.MvvmCross.Plugins.Localization;
using RENSARIX.Common.Models;
using RENSARIX.Repository;

namespace RENSARIX.Core.ViewModels
{
	public class ContactViewModel : BaseTableViewModel
	{
		protected readonly IContactsRepository ContactsRepository;
		protected readonly IMvxWebBrowserTask WebBrowserTask;
		protected readonly IMvxPhoneCallTask PhoneCallTask;

		public ContactViewModel(IContactsRepository contactsRepository
								, IMvxWebBrowserTask webBrowserTask
		                        , IMvxPhoneCallTask phoneCallTask)
		{
			ContactsRepository = contactsRepository;
			WebBrowserTask = webBrowserTask;
			PhoneCallTask = phoneCallTask;
			ViewTitle = Localization.GetString(StringKey.ContactUs_ViewTitle);
		}

		protected override async void LoadTableData()
		{

			TableModelRow<string> textRow = new TableModelRow<string>
			{
				TypeIdentifier = TableRowType.TextRow,
				Model = Localization.GetString(StringKey.PageContactUsBody),
				Selectable = false
			};

			// This section is added before the contacts are awaited, so it is always the first
			// section.
			TableSection description = new TableSection(textRow);
			TableSource.Add(description);

			TableSection contacts = new TableSection(
					(await ContactsRepository.GetContacts())
				.Select(link =>
					   new TableModelRow<ContactLink> 
					   {
							TypeIdentifier = TableRowType.ContactLinkRow,
						    Model = link
					   }));

			TableSource.Add(contacts);
		}

		protected override void HandleItemSelectedCommand(ITableRow tableRow)
		{
			ContactLink contact = (tableRow as ITableModelRow<ContactLink>)?.Model;
			// Phone contacts are dialled with LinkUrl as the number under the fixed label "Support
			// Hotline"; every other type opens LinkUrl as a web page.
			if (contact.ContactType == ContactType.Phone)
			{
				PhoneCallTask.MakePhoneCall("Support Hotline", contact.LinkUrl);
			}
			else
			{
				
				WebBrowserTask.ShowWebPage(contact.LinkUrl);
			}
		}
	}
}
