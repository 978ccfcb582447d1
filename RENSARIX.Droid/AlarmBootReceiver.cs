/*
 * Re-arms quiz reminder alarms after the device finishes booting, because the alarm service drops
 * pending alarms on reboot. It reads the stored set of "quizId_milliseconds" entries from the
 * app's private preferences. For each entry it rebuilds a broadcast intent aimed at AlarmReceiver,
 * carrying the localized title and body, the quiz id and the trigger time, and schedules it at
 * that wall-clock time. AlarmReceiver removes the matching entry when the alarm fires, so the set
 * holds only alarms still pending.
 */
using Android.App;
using Android.Content;
using RENSARIX.Common;
using Eltalia.MvvmCross.Plugins.Localization;

namespace RENSARIX.Droid
{
    [BroadcastReceiver]
    [IntentFilter(new[] { "android.intent.action.BOOT_COMPLETED" })]
    public class AlarmBootReceiver : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            // The manifest filter already limits deliveries to this action; the check also ignores
            // any explicit broadcast that reaches the receiver with a different action.
            if (intent.Action == "android.intent.action.BOOT_COMPLETED")
            {
                using (var sharedPreferences = context.GetSharedPreferences("RENSARIX_PREFS", FileCreationMode.Private))
                {
                    // A null result means nothing was ever stored, and nothing is scheduled. An
                    // empty set simply runs the loop zero times.
                    var alarms = sharedPreferences.GetStringSet("RENSARIX_ALARMS", null);
                    if (alarms != null)
                    {
                        AlarmManager alarmManager = context.GetSystemService(Context.AlarmService) as AlarmManager;
                        foreach (var alarm in alarms)
                        {
                            // Each entry has the form id_millis, e.g. "q7_1700000000000" gives
                            // quizId "q7" and 1700000000000. If the second part is missing or not
                            // numeric, Split or long.Parse throws, which ends the whole loop.
                            var arr = alarm.Split('_');
                            string quizId = arr[0];
                            long milis = long.Parse(arr[1]);

                            using (var alarmIntent = new Intent(context, typeof(AlarmReceiver)))
                            {
                                alarmIntent.PutExtra("message", Localization.GetString(StringKey.TheQuizzRequestNotifBody));
                                alarmIntent.PutExtra("title", Localization.GetString(StringKey.TheQuizzRequestNotifTitle));
                                alarmIntent.PutExtra("quizId", quizId);
                                alarmIntent.PutExtra("miliseconds", milis);

                                // The request code is the trigger time truncated to int, so alarms
                                // at different times get their own pending intents. UpdateCurrent
                                // replaces the extras of an existing intent with the same code
                                // instead of adding a second one.
                                using (var pendingIntent = PendingIntent.GetBroadcast(context, (int) milis, alarmIntent, PendingIntentFlags.UpdateCurrent))
                                {
                                    // From KitKat on, the system may batch and delay Set, so
                                    // SetExact is used to fire at the stored time; older versions
                                    // deliver Set at the exact time.
                                    if (Extensions.HasKitKat())
                                    {
                                        alarmManager.SetExact(AlarmType.RtcWakeup, milis, pendingIntent);
                                    }
                                    else
                                    {
                                        alarmManager.Set(AlarmType.RtcWakeup, milis, pendingIntent);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
