/*
 * Schedules and cancels quiz reminder alarms with AlarmManager, and records each alarm in shared
 * preferences so the alarms can be cancelled or queried later. Each record is a
 * "quizId_milliseconds" string in a string set. ClearAllLocalNotifications uses it to rebuild the
 * same broadcast PendingIntent for AlarmReceiver, so it can be cancelled. HasNotifications and
 * FirstNotificationDate only read that set.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.Runtime;

using RENSARIX.Common;
using RENSARIX.Common.LocalNotifications;

using Eltalia.MvvmCross.Plugins.Localization;

namespace RENSARIX.Droid
{
	public class MvxLocalNotification : IMvxLocalNotification
	{
		#region Constants
		public const string PrefsKey = "RENSARIX_PREFS";
		public const string AlarmsKey = "RENSARIX_ALARMS";
		#endregion

		#region IMvxLocalNotification Impl
		public void AddNotification(string quizId, DateTime fireDate)
		{
			DateTime currentDate = DateTime.Now;
			// Fire dates up to 60 seconds in the past are still scheduled; older ones are silently
			// skipped.
			if (fireDate > currentDate.AddSeconds(-60))
			{
				Context context = Application.Context;
				using (var prefs = context.GetSharedPreferences(PrefsKey, FileCreationMode.Private))
				{
					using (var prefsEditor = prefs.Edit())
					{

						var alarmIds = prefs.GetStringSet(AlarmsKey, null)?.ToList();
						if (alarmIds == null)
							alarmIds = new List<string>();

						var manager = context.GetSystemService(Context.AlarmService).JavaCast<AlarmManager>();
						var milis = fireDate.DateTimeToUnixMiliseconds();

						// Example: quiz "q1" at 1 700 000 000 000 ms is stored as
						// "q1_1700000000000"; the other methods split on '_' to read back both
						// parts.
						alarmIds.Add(string.Format("{0}_{1}", quizId, milis));
						prefsEditor.PutStringSet(AlarmsKey, alarmIds);
						prefsEditor.Apply();

						using (var intent = new Intent(context, typeof(AlarmReceiver)))
						{
							intent.PutExtra("message", Localization.GetString(StringKey.NotificationsMessage));
							intent.PutExtra("title", Localization.GetString(StringKey.NotificationsTitle));
							intent.PutExtra("quizId", quizId);
							intent.PutExtra("miliseconds", milis);

							// The request code is the milliseconds truncated to int. Two alarms at
							// the same instant share one PendingIntent, and UpdateCurrent gives it
							// the last quiz's extras.
							using (var pIntent = PendingIntent.GetBroadcast(context, (int)milis, intent, PendingIntentFlags.UpdateCurrent))
							{
								// On KitKat and later, Set may be delivered late, so SetExact
								// keeps the reminder on time.
								if (Extensions.HasKitKat())
								{
									manager.SetExact(AlarmType.RtcWakeup, milis, pIntent);
								}
								else
								{
									manager.Set(AlarmType.RtcWakeup, milis, pIntent);
								}
							}
						}
					}
				}
			}
		}

		public void ClearAllLocalNotifications()
		{
			Context context = Application.Context;
			using (var prefs = context.GetSharedPreferences(PrefsKey, FileCreationMode.Private))
			{
				using (var prefsEditor = prefs.Edit())
				{
					var alarmIds = prefs.GetStringSet(AlarmsKey, null);
					if (alarmIds != null)
					{
						var manager = context.GetSystemService(Context.AlarmService).JavaCast<AlarmManager>();
						foreach (var alarmId in alarmIds)
						{
							var values = alarmId.Split('_');
							string quizId = values[0];
							long milis = long.Parse(values[1]);

							using (var intent = new Intent(context, typeof(AlarmReceiver)))
							{
								intent.PutExtra("message", Localization.GetString(StringKey.NotificationsMessage));
								intent.PutExtra("title", Localization.GetString(StringKey.NotificationsTitle));
								intent.PutExtra("quizId", quizId);
								intent.PutExtra("miliseconds", milis);

								// A PendingIntent is matched by its request code and intent
								// target, not its extras, so rebuilding it from the stored
								// milliseconds finds the scheduled alarm for Cancel.
								using (var pIntent = PendingIntent.GetBroadcast(context, (int)milis, intent, PendingIntentFlags.UpdateCurrent))
								{
									manager.Cancel(pIntent);
								}
							}
						}

						// The record is cleared only when a set existed, after every alarm in it
						// has been cancelled.
						prefsEditor.PutStringSet(AlarmsKey, null);
						prefsEditor.Apply();
					}
				}
			}
		}

		public bool HasNotifications()
		{
			var prefs = Application.Context.GetSharedPreferences(PrefsKey, FileCreationMode.Private);
			var alarmIds = prefs.GetStringSet(AlarmsKey, null);
			return alarmIds != null && alarmIds.Count > 0;
		}

		/// <summary>
		/// The date comes from the millisecond part of the first entry the set enumerates; with no
		/// entries stored, the current time is returned.
		/// </summary>
		public DateTime FirstNotificationDate()
		{
			using (var prefs = Application.Context.GetSharedPreferences(PrefsKey, FileCreationMode.Private))
			{
				var alarmIds = prefs.GetStringSet(AlarmsKey, null);
				if (alarmIds != null && alarmIds.Count > 0)
				{
					string milis = alarmIds.ElementAt(0).Split('_')[1];
					return ((double)long.Parse(milis)).ToDateTime();
				}

				return DateTime.Now;
			}
		}
		#endregion
	}
}
