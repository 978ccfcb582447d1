/*
 * Contract for an Android host that handles back navigation and presents views for view model
 * requests. It dismisses them with a completion callback.
 */
using System;

using MvvmCross.Core.ViewModels;

namespace RENSARIX.Droid
{
    public interface IDroidViewHost
    {
        bool CanGoBack();
        void GoBack();

        bool CanPresentView(MvxViewModelRequest vm);

        void DismissView(bool animated, Action completion);
        void PresentView(MvxViewModelRequest vmrequest, IMvxViewModel vm);
    }
}
