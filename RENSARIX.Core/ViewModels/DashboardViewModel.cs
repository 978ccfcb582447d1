/*
 * Container for the dashboard's tabs. It lists one view model request per tab and tracks the
 * selected tab index, which a DashboardInitModel in the navigation bundle can preset.
 */
using System;
using System.Collections.Generic;
using Eltalia.MvvmCross.Plugins.Localization;
using RENSARIX.Repository;
using MvvmCross.Core.ViewModels;
using MvvmCross.Plugins.Messenger;
using MvvmCross.Platform;

namespace RENSARIX.Core.ViewModels
{
	public class DashboardViewModel : BaseViewModel, ITabContainerViewModel
	{
		int _selectedTab;
		public int SelectedTab
		{
			get
			{
				return _selectedTab;
			}
			set
			{
				_selectedTab = value;
				RaisePropertyChanged("SelectedTab");
			}
		}

		/// <summary>
		/// Built once in a fixed order (Home, Resources, Contact, Notifications, CaseLog) and
		/// reused on later reads.
		/// </summary>
		IEnumerable<MvxViewModelRequest> _tabViewModelRequests;
		public IEnumerable<MvxViewModelRequest> TabViewModelRequests 
		{ 
			get 
			{ 
				if(_tabViewModelRequests == null)
				{
					_tabViewModelRequests = new List<MvxViewModelRequest>
					{
						new MvxViewModelRequest(typeof(HomeViewModel)),
						new MvxViewModelRequest(typeof(ResourcesViewModel)),
						new MvxViewModelRequest(typeof(ContactViewModel)),
						new MvxViewModelRequest(typeof(NotificationsViewModel)),
						new MvxViewModelRequest(typeof(CaseLogViewModel)),
					};
				}
				return _tabViewModelRequests; 
			} 
		}

		protected override void InitFromBundle(IMvxBundle parameters)
		{
			base.InitFromBundle(parameters);

			// With no bundle data, or when the model can't be read, SelectedTab keeps its current
			// value, which is 0 for a new instance.
			if (parameters == null || parameters.Data == null || parameters.Data.Count <= 0) return;
			var initModel = BaseInitModel.FromBundle<DashboardInitModel>(parameters);
			if (initModel == null) return;
			SelectedTab = initModel.SelectedTab;
		}
	}

	/// <summary>
	/// Navigation parameter carrying the tab number to select.
	/// </summary>
	public class DashboardInitModel : BaseInitModel
	{
		public int SelectedTab;

		public DashboardInitModel(int selectedTab) 
		{
			SelectedTab = selectedTab;
		}
	}
}
