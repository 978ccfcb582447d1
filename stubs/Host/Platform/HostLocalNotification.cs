// Stands in for RENSARIX.Droid/MvxLocalNotification.cs (quiz reminders as AlarmManager alarms recorded in
// shared preferences): the reminders are kept in a list, printed, and saved in the data folder
// (local-notifications.json) so they survive a restart as the shared preferences do. The host takes
// the due ones (AlarmManager firing them, AlarmBootReceiver re-arming the stored ones at start), each
// dropped from the list as AlarmReceiver drops it.

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using RENSARIX.Common.LocalNotifications;

namespace RENSARIX.Host.Platform
{
    public class HostLocalNotification : IMvxLocalNotification
    {
        public class Reminder
        {
            public string QuizId { get; set; }

            public DateTime Date { get; set; }
        }

        private readonly TextWriter _output;
        private readonly string _file;
        private readonly List<Reminder> _reminders = new List<Reminder>();

        /// <summary>dataFolder may be null: the reminders are then kept in memory only.</summary>
        public HostLocalNotification(TextWriter output, string dataFolder)
        {
            _output = output;
            if (dataFolder != null)
            {
                _file = Path.Combine(dataFolder, "local-notifications.json");
                if (File.Exists(_file))
                {
                    _reminders.AddRange(JsonConvert.DeserializeObject<List<Reminder>>(File.ReadAllText(_file)) ?? new List<Reminder>());
                }
            }
        }

        /// <summary>The scheduled reminders, in the order they were added.</summary>
        public IReadOnlyList<Reminder> Reminders
        {
            get { lock (_reminders) { return _reminders.ToList(); } }
        }

        /// <summary>As on Android, a fire date more than 60 seconds in the past is skipped.</summary>
        public void AddNotification(string quizId, DateTime fireDate)
        {
            if (fireDate <= DateTime.Now.AddSeconds(-60))
            {
                _output.WriteLine("[reminder] skipped quiz " + quizId + " at " + fireDate.ToString("u") + " (in the past)");
                return;
            }
            lock (_reminders)
            {
                _reminders.Add(new Reminder { QuizId = quizId, Date = fireDate });
                Save();
            }
            _output.WriteLine("[reminder] quiz " + quizId + " at " + fireDate.ToString("yyyy-MM-dd HH:mm:ss"));
        }

        public void ClearAllLocalNotifications()
        {
            lock (_reminders)
            {
                _reminders.Clear();
                Save();
            }
            _output.WriteLine("[reminder] all cleared");
        }

        public bool HasNotifications()
        {
            lock (_reminders) { return _reminders.Count > 0; }
        }

        /// <summary>The first reminder's date; now when there is none.</summary>
        public DateTime FirstNotificationDate()
        {
            lock (_reminders) { return _reminders.Count > 0 ? _reminders[0].Date : DateTime.Now; }
        }

        /// <summary>Removes and returns the reminders due now (one in the past is due at once).</summary>
        public List<Reminder> TakeDue()
        {
            lock (_reminders)
            {
                var due = _reminders.Where(r => r.Date <= DateTime.Now).ToList();
                if (due.Count > 0)
                {
                    _reminders.RemoveAll(due.Contains);
                    Save();
                }
                return due;
            }
        }

        private void Save()
        {
            if (_file != null)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(_file));
                File.WriteAllText(_file, JsonConvert.SerializeObject(_reminders));
            }
        }
    }
}
