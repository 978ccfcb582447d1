/*
 * Screen listing contact groups. The bundle supplies group ids, each group is fetched and shown as
 * a titled section of link rows, and tapping a phone link asks for confirmation before dialling.
 */
using System;
using System.Collections.Generic;
using Eltalia.MvvmCross.Tables;
using RENSARIX.Repository;
using RENSARIX.Common.Models;
using System.Linq;
using RENSARIX.Core.ViewModels;
using MvvmCross.Core.ViewModels;
using Eltalia.MvvmCross.Plugins.Localization;
using MvvmCross.Plugins.PhoneCall;
using Eltalia.MvvmCross.Plugins.Alerts;
namespace RENSARIX.Core
{
	public class CommonContactsViewModel : BaseTableViewModel
	{
		readonly ICaseLogRepository CaseLogRepository;
		protected readonly IMvxPhoneCallTask PhoneCallTask;
		private List<string> _contactRepositoryIdentifiers;

		public CommonContactsViewModel(
			ICaseLogRepository caselogRepository, 
			IMvxPhoneCallTask phoneCallTask) 
		{
			this.CaseLogRepository = caselogRepository;
			this.PhoneCallTask = phoneCallTask;
			// Starting empty means a missing bundle or model loads no sections instead of failing.
			this._contactRepositoryIdentifiers = new List<string>();
		}

		protected override void InitFromBundle(IMvxBundle parameters)
		{
			base.InitFromBundle(parameters);
			if (parameters != null)
			{
				var model = BaseInitModel.FromBundle<CommonContactsInitModel>(parameters);
				if (model != null)
				{
					_contactRepositoryIdentifiers = model.ContactsListIds;
				}
			}
		}

		protected override async void LoadTableData()
		{
			// Ids are fetched one at a time in order, so sections keep the id order. For example,
			// ids a, b and c, where b throws, give sections for a and c.
			for (var i = 0; i < _contactRepositoryIdentifiers.Count; i++)
			{
				ContactLinks contactsList;
				try
				{
					contactsList = await CaseLogRepository.GetCommonContacts(_contactRepositoryIdentifiers[i]);
				}
				catch (Exception)
				{
					// A failed fetch skips only that id; the remaining ids still load.
					continue;
				}
				if (contactsList == null) continue;
				TableHeaderFooterSection tableSection = new TableHeaderFooterSection() {Header = contactsList.Title};
				foreach (var contactLinkRow in contactsList.Links.Select(
				                                                         (link) => new TableModelRow<ContactLink>() {TypeIdentifier = TableRowType.ContactLinkRow, Model = link}))
				{
					tableSection.Add(contactLinkRow);
				}
				this.TableSource.Add(tableSection);
			}
		}

		protected override void HandleItemSelectedCommand(ITableRow tableRow)
		{
			var model = (tableRow as ITableModelRow<ContactLink>)?.Model;
			// Only phone links react to selection; other contact types do nothing here.
			if (model.ContactType == ContactType.Phone) {
				var alert = new AlertMessage(this, (button) =>
                 {
                     // Any button except Cancel places the call, using the link title and URL.
                     if (button.Style != AlertButtonStyle.Cancel)
                     {
                         PhoneCallTask.MakePhoneCall(model.Title, model.LinkUrl);
                     }
                 });
                // The format receives the contact title first, then its URL.
                alert.Title = string.Format(Localization.GetString(StringKey.Contacts_CallDialog_TitleFormat),
                                                                  model.Title, model.LinkUrl);
                alert.AddButtons(new AlertButton(Localization.GetString(StringKey.Cancel),
                                                               AlertButtonStyle.Cancel));
                alert.AddButtons(new AlertButton(Localization.GetString(StringKey.Yes),
                                                               AlertButtonStyle.Default));
                this.ShowAlert(alert);
			}
		}
	}
}
