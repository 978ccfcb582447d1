/*
 * Receives Firebase Cloud Messaging messages and stores each notification's title and body through
 * the push service. It then sends a local broadcast with the NotificationReceived action.
 * PushReceiver picks that broadcast up while MainApplication has it registered for a resumed
 * activity.
 */
using Android.App;
using Android.Content;
using Android.Util;
using Android.Support.V4.Content;
using Firebase.Messaging;
using RENSARIX.Repository.Notifications;
using RENSARIX.Core.RestService;
using MvvmCross.Platform;

namespace RENSARIX.Droid
{
    [Service]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class AndroidFirebaseMessagingService : FirebaseMessagingService
    {
        // The action and extra keys are public so that PushReceiver and MainApplication use
        // exactly the same strings.
        public const string NotificationReceived = "NOTIFICATION_RECEIVED";
        public const string ExtraTitle = "EXTRA_TITLE";
        public const string ExtraBody = "EXTRA_BODY";
        const string TAG = "MyFirebaseMsgService";

        public override void OnMessageReceived(RemoteMessage message)
        {
            base.OnMessageReceived(message);

            // Title and body are taken from the notification payload of the message, not from its
            // data map.
            var notification = message.GetNotification();
            if (notification == null)
                return;

            var title = notification.Title;
            var body = notification.Body;

            // The notification is handed to storage first, and only then announced to listeners.
            SaveNotification(title, body);
            SendBroadcast(title, body);
        }

        private void SaveNotification(string title, string body)
        {
            var repo = Mvx.Resolve<INotificationsRepository>();

            // Pushes received here are always saved with an empty location.
            Mvx.Resolve <IPushNotificationService>().SaveNotification(title, body, "");
        }

        private void SendBroadcast(string title, string body)
        {
            Intent intent = new Intent(AndroidFirebaseMessagingService.NotificationReceived);
            intent.PutExtra(AndroidFirebaseMessagingService.ExtraTitle, title);
            intent.PutExtra(AndroidFirebaseMessagingService.ExtraBody, body);

            // A local broadcast stays inside this app's process and reaches only receivers
            // registered with LocalBroadcastManager.
            LocalBroadcastManager.GetInstance(this).SendBroadcast(intent);
        }
    }
}
