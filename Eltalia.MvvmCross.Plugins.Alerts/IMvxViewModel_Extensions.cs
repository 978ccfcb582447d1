/*
 * Lets any view model raise an alert by publishing the AlertMessage through the messenger resolved
 * from the Mvx container; null messages are rejected.
 */
using System;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using MvvmCross.Plugins.Messenger;

namespace Eltalia.MvvmCross.Plugins.Alerts
{
    public static class IMvxViewModel_Extensions
    {
        public static void ShowAlert(this IMvxViewModel viewModel, AlertMessage message)
        {
            if (message == null)
            {
                throw new ArgumentNullException(nameof(message));
            }

            Mvx.Resolve<IMvxMessenger>().Publish(message);
        }
    }
}
