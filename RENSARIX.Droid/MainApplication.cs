/*
 * Process-wide application object that follows the activity lifecycle. It keeps the current
 * activity in CrossCurrentActivity and sets up the push notification channel once the push service
 * is registered in MvvmCross. A PushReceiver is registered while an activity is resumed and
 * unregistered when it pauses, so pushes arriving in the foreground appear as an alert dialog
 * through OnPush. It also installs a certificate validation callback for ServicePointManager
 * requests.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V4.Content;
using Android.Util;
using MvvmCross.Platform;
using Plugin.CurrentActivity;
using RENSARIX.Core.RestService;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using Android.Runtime;
using System;
using System.Net.Security;

namespace RENSARIX.Droid
{
    [Application]
    public class MainApplication : Application, Application.IActivityLifecycleCallbacks, IPushEventHandler
    {
        /// <summary>
        /// Notification channel id that InitPushNotifications passes to the push service.
        /// </summary>
        internal static readonly string CHANNEL_ID = "notification_channel";
        internal static readonly int NOTIFICATION_ID = 100;

        private PushReceiver pushReceiver;

        /// <summary>
        /// Xamarin.Android calls this constructor to create the managed wrapper for the Java
        /// application object.
        /// </summary>
        public MainApplication(IntPtr handle, JniHandleOwnership transer)
            : base(handle, transer)
        {
        }

        public override void OnCreate()
        {
            base.OnCreate();
            RegisterActivityLifecycleCallbacks(this);

            // Removing the handler before adding it ensures it is attached only once, even if this
            // runs again in the same process.
            ServicePointManager.ServerCertificateValidationCallback -= ServicePointManager_ServerCertificateValidationCallback;
            ServicePointManager.ServerCertificateValidationCallback += ServicePointManager_ServerCertificateValidationCallback;
        }

        /// <summary>
        /// Acts only when the registered push service is the Android implementation; any other
        /// implementation is left untouched.
        /// </summary>
        private void InitPushNotifications()
        {
            var service = Mvx.Resolve<IPushNotificationService>();

            if (service is AndroidPushNotificationService)
            {
                var pushService = service as AndroidPushNotificationService;

                var notificationManager = (NotificationManager)GetSystemService(NotificationService);

                pushService.InitAndroidPushNotifications(CHANNEL_ID, notificationManager);
            }
        }

        /// <summary>
        /// Accepts a server certificate only when the TLS handshake reports no policy errors; a
        /// name mismatch or a chain error rejects the connection.
        /// </summary>
        private bool ServicePointManager_ServerCertificateValidationCallback(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            return sslPolicyErrors == SslPolicyErrors.None;
        }

        public override void OnTerminate()
        {
            base.OnTerminate();
            UnregisterActivityLifecycleCallbacks(this);
        }

        public void OnActivityCreated(Activity activity, Bundle savedInstanceState)
        {
            Android.Content.Intent intent = activity.Intent;
            var extras = intent.Extras;

            if (extras != null)
            {
                foreach (var key in extras.KeySet())
                {
                    var value = extras.GetString(key);
                    Log.Debug("ON ACT CREATED", "Key: {0} Value: {1}", key, value);
                }
            }
            CrossCurrentActivity.Current.Activity = activity;
            // CallbackWhenRegistered runs InitPushNotifications once the service is registered, or
            // right away if it already is. Because this is requested on every activity creation,
            // the channel setup repeats for each activity.
            Mvx.CallbackWhenRegistered<IPushNotificationService>(InitPushNotifications);
        }

        public void OnActivityDestroyed(Activity activity)
        {

        }

        public void OnActivityPaused(Activity activity)
        {
            // Pairs with the registration in OnActivityResumed. Each resume creates a new
            // receiver, and this call unregisters the one stored most recently.
            LocalBroadcastManager.GetInstance(this).UnregisterReceiver(pushReceiver);
        }

        public void OnPush(string title, string body)
        {
            // The dialog is built on the activity held by CrossCurrentActivity, which
            // OnActivityResumed sets before it registers the receiver.
            var alert = new Android.App.AlertDialog.Builder(CrossCurrentActivity.Current.Activity);
            var dlg = alert.Create();
            dlg.SetTitle(title);
            dlg.SetMessage(body);
            dlg.SetButton("OK", (sender, e) => { dlg.Dismiss(); });
            dlg.Show();
        }

        public void OnActivityResumed(Activity activity)
        {
            CrossCurrentActivity.Current.Activity = activity;
            var intentFilter = new IntentFilter(AndroidFirebaseMessagingService.NotificationReceived);
            // The receiver is given this object as its handler, so each push ends up in OnPush.
            pushReceiver = new PushReceiver(this);
            LocalBroadcastManager.GetInstance(this).RegisterReceiver(pushReceiver, intentFilter);
        }

        public void OnActivitySaveInstanceState(Activity activity, Bundle outState)
        {
        }

        public void OnActivityStarted(Activity activity)
        {
            CrossCurrentActivity.Current.Activity = activity;
        }

        public void OnActivityStopped(Activity activity)
        {
        }
    }
}
