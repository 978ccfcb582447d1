/*
 * Lists resource links from the repository as subtitle rows in a single table section, and opens
 * the selected link's URL in the web browser.
 */
using System;
using System.Linq;
using MvvmCross.Plugins.WebBrowser;
using Eltalia.MvvmCross.Tables;
using Eltalia.MvvmCross.Plugins.Localization;
using RENSARIX.Common.Models;
using RENSARIX.Repository;

namespace RENSARIX.Core.ViewModels
{
	public class ResourcesViewModel : BaseTableViewModel
	{
		protected readonly IResourcesRepository ResourcesRepository;
		protected readonly IMvxWebBrowserTask WebBrowserTask;

		public ResourcesViewModel(IResourcesRepository resourcesRepository, IMvxWebBrowserTask webBrowserTask)
		{
			ResourcesRepository = resourcesRepository;
			WebBrowserTask = webBrowserTask;
			ViewTitle = Localization.GetString(StringKey.Resources_ViewTitle);
		}

		protected override async void LoadTableData()
		{
			// Rows are built in the repository's order, one per resource link.
			TableSection resources = new TableSection(
					(await ResourcesRepository.GetResources())
				.Select(l => 
					new TableModelRow<ResourceLink>{ 
						TypeIdentifier = TableRowType.SubtitleRow,
						Model = l
					}));
			TableSource.Add(resources);
		}

		protected override void HandleItemSelectedCommand(ITableRow tableRow) 
		{
			// A null model passes a null URL to ShowWebPage.
			ResourceLink resourceLink = (tableRow as ITableModelRow<ResourceLink>).Model;
			WebBrowserTask.ShowWebPage(resourceLink?.LinkUrl);
		}
	}
}
