/*
 * Contract for a view model that hosts tabs: a settable selected tab index and the MvvmCross view
 * model requests for its tabs.
 */
using MvvmCross.Core.ViewModels;
using System.Collections.Generic;

namespace RENSARIX.Core.ViewModels
{
    public interface ITabContainerViewModel
    {
		int SelectedTab { get; set; }

	    IEnumerable<MvxViewModelRequest> TabViewModelRequests { get; }
    }
}
