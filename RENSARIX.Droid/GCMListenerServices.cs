/*
 * Handles Google Cloud Messaging on Android. When the instance ID token changes, the registration
 * service is started again. Each received data bundle is treated as a quiz if it has a quizId, and
 * otherwise as a notification if it has a non-empty id. Quizzes are stored through
 * IQuizzesRepository and announced on the MvvmCross messenger, and notifications are announced the
 * same way. Both kinds can raise a system notification that opens SplashScreen with the id in an
 * extra; for quizzes this happens only while BaseView reports the app is not in the foreground.
 */
using System;
using Android.App;
using Android.Content;
using Android.Gms.Gcm;
using RENSARIX.Common.Models;
using RENSARIX.Core;
using RENSARIX.Core.ViewModels;
using MvvmCross.Plugins.Messenger;
using MvvmCross.Platform;
using System.Linq;
using Android.Gms.Iid;
using Eltalia.MvvmCross.Plugins.Localization;
using System.Collections.Generic;
using Android.Support.V4.App;
using Android.Graphics;
using RENSARIX.Repository;

namespace RENSARIX.Droid
{
    [Service(Exported = false), IntentFilter(new[] { "com.google.android.gms.iid.InstanceID" })]
    class RegistrationUpdateIntentService : InstanceIDListenerService
    {
        /**
         * Called if InstanceID token is updated. This may occur if the security of
         * the previous token had been compromised. Note that this is also called
         * when the InstanceID token is initially generated, so this is where
         * you retrieve the token.
         */
        public override void OnTokenRefresh()
        {
            // Fetch updated Instance ID token and notify our app's server of any changes (if applicable).
            string error;
            int resultCode;
            // Registration is restarted only when Play Services can be used. The error text and
            // result code are not read here, so otherwise the refresh ends with nothing done.
            if (GCMUtils.IsPlayServicesAvailable(out error, out resultCode))
            {
                Intent intent = new Intent(this, typeof(RegistrationIntentService));
                StartService(intent);
            }
        }
    }

    [Service(Exported = false), IntentFilter(new String[] { "com.google.android.c2dm.intent.RECEIVE" })]
    public class GCMReceiverIntentService : GcmListenerService
    {
        public override void OnMessageReceived(string from, Android.OS.Bundle data)
        {
            // ProcessNotification is async void, so this returns once it reaches its first await,
            // and the storing and messaging finish afterwards.
            ProcessNotification(data);
        }

        async void ProcessNotification(Android.OS.Bundle data)
        {
            if (data.GetString("quizId") != null)
            {
                var quiz = new Quiz
                {
                    QuizzId = data.GetString("quizId"),
                    Description = data.GetString("quizDescription"),
                    CreatedDate = Convert.ToDouble(data.GetString("createdDate"))
                };

                // Every quiz uses notification id 0 and request code 0, so a newer quiz
                // notification replaces one still shown, and the tap opens the latest quiz.
                if (!BaseView.IsInForeground) {
                    CreateLocalNotification(0, "quizId", data.GetString("quizId"), "New quiz available!", "Tap here to take it now.");
                }

                try
                {
                    await Mvx.Resolve<IQuizzesRepository>().StoreQuiz(quiz);

                    var messenger = Mvx.Resolve<IMvxMessenger>();
                    // Two messages go out in this order: a QuizzesUpdateMessage carrying an empty
                    // Quiz, then a NewQuizzesAvailableMessage with a one-element list holding the
                    // stored quiz.
                    messenger.Publish(new QuizzesUpdateMessage(new Quiz()));
                    List<Quiz> quizzes = new List<Quiz>();
                    quizzes.Add(quiz);
                    messenger.Publish(new NewQuizzesAvailableMessage(quizzes));

                }
                catch (Exception)
                {

                }
            } else {
                var id = data.GetString("id");
                var title = data.GetString("message_title");
                var message = data.GetString("message_content");
                var location = data.GetString("location");
                if (!string.IsNullOrEmpty(id))
                {
                    // The numeric id is cast to int and taken modulo int.MaxValue to serve as both
                    // the notification id and the request code. For example, id "42" gives 42, and
                    // a later push with the same id replaces that notification.
                    CreateLocalNotification((int) Convert.ToInt64(id) % int.MaxValue, "id", id, title, message);

                    try {
                        var notification = new RENSARIX.Common.Models.Notification
                        {
                            Id = id,
                            MessageTitle = title,
                            MessageContent = message,
                            Location = location,
                            Date = DateTime.Now,
                            Viewed = false
                        };
                        var existingNotification = await Mvx.Resolve<INotificationService>().GetNotification(notification.Id);
                        // Only a notification already known to INotificationService gets its Date
                        // set to now and is saved. Subscribers of NotificationRefreshMessage
                        // receive the newly built object either way.
                        if (existingNotification != null)
                        {
                            existingNotification.Date = DateTime.Now;
                            await Mvx.Resolve<RENSARIX.Repository.Notifications.INotificationsRepository>().SaveNotification(existingNotification);
                        }

                        var messenger = Mvx.Resolve<IMvxMessenger>();
                        messenger.Publish(new NotificationRefreshMessage(notification));
                    }
                    catch {

                    }
                }
            }
        }


        void CreateLocalNotification(int id, string idKey, string idValue, string title, string content)
        {
            using (Intent intent = new Intent(ApplicationContext, typeof(SplashScreen)))
            {
                intent.PutExtra(idKey, idValue);
                intent.SetAction("android.intent.action.MAIN");

                // UpdateCurrent keeps one pending intent per request code and replaces its extras,
                // so a tap passes the most recent id sent with that code.
                using (PendingIntent pendingIntent = PendingIntent.GetActivity(ApplicationContext, id, intent, PendingIntentFlags.UpdateCurrent))
                {
                    // Lollipop and later get the dedicated notification icon, while older versions
                    // use the launcher icon. The launcher icon is also the large icon on every
                    // version.
                    int iconResId = (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.Lollipop) ? Resource.Drawable.app_logo_ic_notification : Resource.Drawable.ic_launcher;
                    // Priority is Max, a tap dismisses the notification (auto-cancel), and
                    // defaults -1 is DEFAULT_ALL, which turns on the default sound, vibration and
                    // lights.
                    NotificationCompat.Builder builder = new NotificationCompat.Builder(this)
                        .SetContentIntent(pendingIntent)
                        .SetSmallIcon(iconResId)
                        .SetLargeIcon(BitmapFactory.DecodeResource(ApplicationContext.Resources, Resource.Drawable.ic_launcher))
                        .SetContentTitle(title)
                        .SetPriority((int)NotificationPriority.Max)
                        .SetAutoCancel(true)
                        .SetDefaults(-1)
                        .SetContentText(content);

                    NotificationManagerCompat notificationManager = NotificationManagerCompat.From(ApplicationContext);
                    notificationManager.Notify(id, builder.Build());
                }
            }
        }
    }
}
