using System.Collections.Generic;
using System.Threading.Tasks;
using RENSARIX.Common.Models;
using System.Linq;
using System;

namespace RENSARIX.Repository.Notifications
{
	public class MockNotifictionsRepository : INotificationsRepository
	{
		#region INotificationsRepository implementation

		/// <summary>
		/// Counts entries with Viewed false; with the seeded data that is ids 1, 2, 3 and 7, giving
		/// 4.
		/// </summary>
		public async Task<int> GetNewNotificationsCount ()
		{
            return MockNotifications.Where(notification => !notification.Viewed).Count ();
		}

		/// <summary>
		/// Returns null when no entry matches; for example, id "8" matches nothing.
		/// </summary>
		public async Task<Notification> GetNotifications (string id)
		{
            return MockNotifications.FirstOrDefault(notification => notification.Id == id);
        }

        /// <summary>
        /// The dates are offsets from DateTime.Now at construction time, so relative ages such as
        /// "10 minutes ago" stay fixed however long the instance lives.
        /// </summary>
        private Notification[] MockNotifications = new Notification[]
        {
            new Notification{ Date = DateTime.Now.AddMinutes(-10), Id = "1", Viewed = false, Location = "San Diego, CA", MessageTitle = "There was an Alert 1", MessageContent = "There was an Alert 1 There was an Alert 1There was an Alert 1There was an Alert 1There was an Alert 1There was an Alert 1There was an Alert 1There was an Alert 1There was an Alert 1There was an Alert 1"},
            new Notification{ Date = DateTime.Now.AddMinutes(-27), Id = "2", Viewed = false, Location = "San Diego, CA", MessageTitle = "There was an Alert 2", MessageContent = "There was an Alert 2 There was an Alert 2 There was an Alert 2There was an Alert 2 There was an Alert 2 There was an Alert 2 There was an Alert 2 There was an Alert 2 There was an Alert 2 There was an Alert 2"},
            new Notification{ Date = DateTime.Now.AddHours(-12), Id = "3", Viewed = false, Location = "San Diego, CA", MessageTitle = "There was an Alert 2", MessageContent = "There was an Alert 3 There was an Alert 3 There was an Alert 3 There was an Alert 3 There was an Alert 3 There was an Alert 3 There was an Alert 3 There was an Alert 3 There was an Alert 3 There was an Alert 3"},
            new Notification{ Date = DateTime.Now.AddMinutes(-100), Id = "4", Viewed = true, Location = "San Diego, CA", MessageTitle = "There was an Alert 4", MessageContent = "There was an Alert 4 There was an Alert 4 There was an Alert 4 There was an Alert 4 There was an Alert 4 There was an Alert 4 There was an Alert 4 There was an Alert 4 There was an Alert 4 There was an Alert 4 There was an Alert 4 "},
            new Notification{ Date = DateTime.Now.AddHours(-120), Id = "5", Viewed = true, Location = "San Diego, CA", MessageTitle = "There was an Alert 5", MessageContent = "There was an Alert 5 There was an Alert 5 There was an Alert 5 There was an Alert 5 There was an Alert 5 There was an Alert 5 There was an Alert 5 There was an Alert 5 There was an Alert 5 There was an Alert 5 There was an Alert 5 "},
            new Notification{ Date = DateTime.Now.AddDays(-27), Id = "6", Viewed = true, Location = "San Diego, CA", MessageTitle = "There was an Alert 6", MessageContent = "There was an Alert 6 There was an Alert 6 There was an Alert 6 There was an Alert 6 There was an Alert 6 There was an Alert 6 There was an Alert 6 There was an Alert 6 There was an Alert 6 There was an Alert 6 "},
            new Notification{ Date = DateTime.Now.AddDays(-127), Id = "7", Viewed = false, Location = "San Diego, CA", MessageTitle = "There was an Alert 7", MessageContent = "There was an Alert 7 There was an Alert 7 There was an Alert 7 There was an Alert 7 There was an Alert 7 There was an Alert 7 There was an Alert 7 There was an Alert 7 There was an Alert 7 There was an Alert 7 There was an Alert 7 "},
        };

		/// <summary>
		/// The list is new but holds the same Notification objects. It keeps array order rather
		/// than sorting by date, so id 3 (12 hours old) comes before id 4 (100 minutes old).
		/// </summary>
		public async Task<List<Notification>> GetNotifications ()
		{
			return new List<Notification>(MockNotifications);
		}

		/// <summary>
		/// Stores nothing, so later reads and counts never include the saved notification.
		/// </summary>
		public Task SaveNotification (Notification notification)
		{
			return Task.FromResult (0);
		}

		public void DeleteNotification (string id)
		{
		}

		/// <summary>
		/// INotificationsRepository does not declare this method, so it can only be called through
		/// the concrete type, and it returns false for any input.
		/// </summary>
		public async Task<bool> GetRegistrationId (string registrationId)
		{
			return false;
		}

        /// <summary>
        /// The payload is discarded, so it has no effect on GetCurrentRegistration.
        /// </summary>
        public void SetRegistrationId(PushIdRegistrationPayload payload)
        {
        }

        /// <summary>
        /// Each call builds a new payload with the same fixed PushId, whatever was passed to
        /// SetRegistrationId.
        /// </summary>
        public async Task<PushIdRegistrationPayload> GetCurrentRegistration()
        {
            return new PushIdRegistrationPayload() { PushId =  "12345abcdef"};
        }

        #endregion
	}
}
