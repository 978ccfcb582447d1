/*
 * Reacts to Firebase instance-id token refreshes by subscribing the device to the global push
 * topic. This happens through the push service registered in MvvmCross, and only when that service
 * is the Android implementation.
 */
using Android.App;
using Android.Util;
using Firebase.Iid;
using RENSARIX.Core.RestService;
using MvvmCross.Platform;

namespace RENSARIX.Droid
{
    [Service]
    [IntentFilter(new[] { "com.google.firebase.INSTANCE_ID_EVENT" })]
    public class FirebaseIIDService : FirebaseInstanceIdService
    {
        const string TAG = "FirebaseIIDService";

        public override void OnTokenRefresh()
        {
            var refreshedToken = FirebaseInstanceId.Instance.Token;
            Log.Debug(TAG, "Refreshed token: " + refreshedToken);
            SendRegistrationToServer(refreshedToken);
        }

        void SendRegistrationToServer(string token)
        {
            // Mvx.Resolve needs IPushNotificationService to be registered already when the refresh
            // arrives.
            var pushService = Mvx.Resolve<IPushNotificationService>();
            if (pushService is AndroidPushNotificationService)
            {
                var service = pushService as AndroidPushNotificationService;


                // The token is handed over, but AndroidPushNotificationService subscribes by topic
                // and does not use it.
                service.SubscribeToGlobalPush(token);
            }
        }
    }
}
