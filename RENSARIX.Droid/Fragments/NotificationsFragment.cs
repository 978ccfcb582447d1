/*
 * Shows the notifications list in a fragment bound to NotificationsViewModel. It replaces the
 * layout's recycler adapter with RENSARIXNotificationsAdapter, reusing the binding context of the
 * adapter that the layout created. OnCreateView subscribes to NotificationRefreshMessage on the
 * main thread, and each message asks the view model to reload. OnDestroyView drops that
 * subscription, so it lasts only as long as the view.
 */
using Android.Views;
using Android.OS;
using Android.Widget;

using MvvmCross.Droid.FullFragging.Fragments;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Platform;
using MvvmCross.Plugins.Messenger;
using Eltalia.MvvmCross.Tables.Droid;

using RENSARIX.Core.ViewModels;
using RENSARIX.Droid.Adapters;
using Eltalia.MvvmCross.Plugins.Localization;

namespace RENSARIX.Droid.Fragments
{
    public class NotificationsFragment : MvxFragment<NotificationsViewModel>
    {
        private SmgRecyclerView mRecyclerView;
        /// <summary>
        /// Token of the live subscription, or null when none is held.
        /// </summary>
        private MvxSubscriptionToken _notificationsUpdateMessageToken;


		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            this.EnsureBindingContextIsSet(inflater);
            var view = this.BindingInflate(Resource.Layout.fragment_notifications, container, false);
            mRecyclerView = view.FindViewById(Resource.Id.recycler_view) as SmgRecyclerView;
            // Takes the binding context from the adapter the layout created, so the layout's
            // recycler view must already carry a RecyclerAdapter.
            mRecyclerView.Adapter = new RENSARIXNotificationsAdapter((mRecyclerView.Adapter as RecyclerAdapter).BindingContext);

            (view.FindViewById(Resource.Id.text_notifications_title) as TextView).Text = Localization.GetString(StringKey.Notifications);

            SubscribeToMessages();
            return view;
        }

        public void SubscribeToMessages()
        {
            // Dropping any earlier token first keeps repeated calls from leaving two live
            // subscriptions.
            UnsubscribeFromMessages();
            var messenger = Mvx.Resolve<IMvxMessenger>();
            _notificationsUpdateMessageToken = messenger.SubscribeOnMainThread<NotificationRefreshMessage>(OnNotificationsRefreshed);
        }

        public void UnsubscribeFromMessages()
        {
            if (_notificationsUpdateMessageToken != null)
            {
                Mvx.Resolve<IMvxMessenger>().Unsubscribe<NotificationRefreshMessage>(_notificationsUpdateMessageToken);
                _notificationsUpdateMessageToken?.Dispose();
                // Cleared so later calls to UnsubscribeFromMessages skip the release.
                _notificationsUpdateMessageToken = null;
            }
        }

        private void OnNotificationsRefreshed(NotificationRefreshMessage message)
        {
            // A message arriving while no view model is set is ignored.
            ViewModel?.RefreshData();
        }

        public override void OnDestroyView()
        {
            UnsubscribeFromMessages();
            base.OnDestroyView();
        }
    }
}
