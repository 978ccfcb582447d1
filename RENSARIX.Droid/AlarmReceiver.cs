/*
 * Handles a fired quiz reminder alarm. It first drops the matching "quizId_milliseconds" entry
 * from the stored alarm set, so a later reboot does not re-arm it. If a subscriber for
 * NewQuizzesAvailableMessage exists, it loads the quiz from the repository and publishes messages
 * to refresh the app's quiz lists. Otherwise it posts a system notification whose tap opens
 * SplashScreen with the same extras. The extras read here are the ones AlarmBootReceiver puts on
 * its intent.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Support.V4.App;
using Eltalia.MvvmCross.Plugins.Localization;
using RENSARIX.Core.ViewModels;
using MvvmCross.Platform;
using MvvmCross.Plugins.Messenger;
using Quiz = RENSARIX.Common.Models.Quiz;
using System.Collections.Generic;
using System.Linq;
using RENSARIX.Repository;
using RENSARIX.Common.Models;

namespace RENSARIX.Droid
{
    [BroadcastReceiver]
    public class AlarmReceiver : BroadcastReceiver
    {
        public override async void OnReceive(Context context, Intent intent)
        {
            string message = intent.GetStringExtra("message");
            string title = intent.GetStringExtra("title");
            string quizId = intent.GetStringExtra("quizId");
            // Defaults to 0 when the extra is absent. That builds the key "quizId_0", which
            // matches no stored entry.
            long milis = intent.GetLongExtra("miliseconds", 0);
            IMvxMessenger messenger;

            using (var sharedPreferences = context.GetSharedPreferences("RENSARIX_PREFS", FileCreationMode.Private))
            {
                using (var sharedPreferencesEditor = sharedPreferences.Edit())
                {
                    var alarms = sharedPreferences.GetStringSet("RENSARIX_ALARMS", null)?.ToList();
                    if (alarms != null && alarms.Count > 0)
                    {
                        // The key must be built exactly as it was stored: quiz id, underscore,
                        // milliseconds, e.g. "q7" and 1700000000000 give "q7_1700000000000". A key
                        // that matches nothing leaves the set unchanged, but the set is still
                        // written back.
                        var val = $"{quizId}_{milis}";
                        alarms.Remove(val);
                        sharedPreferencesEditor.PutStringSet("RENSARIX_ALARMS", alarms);
                        // Apply writes to disk asynchronously; later reads in this process see the
                        // removal at once.
                        sharedPreferencesEditor.Apply();
                    }
                }
            }

            // A subscriber for NewQuizzesAvailableMessage decides the branch: with one, no system
            // notification is posted. TryResolve keeps this check from throwing when no messenger
            // is registered in the container.
            if (Mvx.TryResolve<IMvxMessenger>(out messenger) && messenger.HasSubscriptionsFor<NewQuizzesAvailableMessage>())
            {
                // OnReceive is async void, so it returns to the system at this await, and the
                // remaining steps run afterwards.
                var dbQuiz = await Mvx.Resolve<IQuizzesRepository>().GetQuizById(quizId);
                // If the quiz is not in the local repository, nothing is published and no
                // notification is posted either.
                if (dbQuiz != null)
                {
                    // The update message goes out first, with a new empty Quiz, and the new quiz
                    // itself is announced after it.
                    Mvx.Resolve<IMvxMessenger>().Publish(new QuizzesUpdateMessage(new Quiz()));
                    Mvx.Resolve<IMvxMessenger>().Publish(new NewQuizzesAvailableMessage(new List<Quiz>() { dbQuiz }));
                }
            }
            else
            {
                using (var launchIntent = new Intent(context, typeof(SplashScreen)))
                {
                    launchIntent.PutExtra("message", message);
                    launchIntent.PutExtra("title", title);
                    // The same extras are passed on so SplashScreen receives the quiz id and time
                    // of the alarm that fired.
                    launchIntent.PutExtra("quizId", quizId);
                    launchIntent.PutExtra("miliseconds", milis);

                    launchIntent.SetAction("android.intent.action.MAIN");

                    // Every reminder uses request code 0 with UpdateCurrent, so all reminders
                    // share one pending intent, whose extras are replaced by those of the latest
                    // alarm.
                    using (var pendingIntent = PendingIntent.GetActivity(context, 0, launchIntent, PendingIntentFlags.UpdateCurrent))
                    {
                        var extender = new NotificationCompat.WearableExtender();
                        // From Lollipop on, small icons are drawn as white silhouettes, hence the
                        // separate white drawable there.
                        var smallIcon = Extensions.HasLollipop() ? Resource.Drawable.ic_stat_name_white : Resource.Drawable.icon;
                        var notification = new NotificationCompat.Builder(context)
                                                                   .SetContentIntent(pendingIntent)
                                                                   .SetSmallIcon(smallIcon)
                                                                   .SetLargeIcon(BitmapFactory.DecodeResource(context.Resources, Resource.Drawable.icon))
                                                                   .SetContentTitle(title)
                                                                   .SetContentText(message)
                                                                   .SetWhen(Java.Lang.JavaSystem.CurrentTimeMillis())
                                                                   .SetAutoCancel(true)
                                                                   .SetDefaults((int)NotificationDefaults.All)
                                                                   .SetPriority((int)NotificationPriority.Max)
                                                                   .Extend(extender)
                                                                   .Build();
                        var notificationManager = NotificationManagerCompat.From(context);
                        // Every reminder uses notification id 0, so a new reminder replaces any
                        // reminder notification still shown.
                        notificationManager.Notify(0, notification);
                    }
                }
            }
        }
    }
}
