/*
 * Android implementation of the push service. It creates the notification channel that Android 8
 * and later require, and subscribes or unsubscribes the device to Firebase Cloud Messaging topics.
 * Saving a received notification is delegated to the shared base class.
 */
using Android.App;
using Android.OS;
using Firebase.Messaging;
using RENSARIX.Core.RestService;

namespace RENSARIX.Droid
{
    public class AndroidPushNotificationService : BasePushNotificationService, IPushNotificationService
    {
        public void InitAndroidPushNotifications(string channelId, NotificationManager notificationManager)
        {
            // Notification channels exist only from API 26 (O); earlier versions have no channel
            // to create, so the method returns.
            if (global::Android.OS.Build.VERSION.SdkInt < BuildVersionCodes.O)
            {
                return;
            }

            var channel = new NotificationChannel(channelId, "FCM Notifications", NotificationImportance.Default)
            {
                Description = "Firebase Cloud Messages appear in this channel"
            };

            // Creating a channel whose id already exists only updates its name and description, so
            // repeated calls do not add a second channel.
            notificationManager.CreateNotificationChannel(channel);
        }

        public void SubscribeToGlobalPush(string deviceId)
        {
            // Every device joins the fixed "all" topic, whatever deviceId is passed.
            FirebaseMessaging.Instance.SubscribeToTopic("all");
        }

        public void SubscribeToLocalPush(string localTopic)
        {
            FirebaseMessaging.Instance.SubscribeToTopic(localTopic);
        }

        public void UnsubscribeFromLocalPush(string localTopic)
        {
            FirebaseMessaging.Instance.UnsubscribeFromTopic(localTopic);
        }

        public bool IsAndroid()
        {
            return true;
        }

        /// <summary>
        /// The explicit interface implementation routes IPushNotificationService.SaveNotification
        /// to the base class method.
        /// </summary>
        void IPushNotificationService.SaveNotification(string title, string body, string location)
        {
            base.SaveNotification(title, body, location);
        }
    }
}
