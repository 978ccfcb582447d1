/*
 * Persists notifications and the push registration payload in the Akavache NormalCache. Each
 * notification is stored under its Id as a string, and the registration is stored under one fixed
 * key.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Akavache;
using RENSARIX.Common.Models;
using System.Linq;

namespace RENSARIX.Repository.Notifications
{
	public class NotificationsRepository : INotificationsRepository
	{
		#region INotificationsRepository implementation

		/// <summary>
		/// Because the method is async void, it returns to the caller before the invalidation
		/// finishes, and the caller cannot await it.
		/// </summary>
		public async void DeleteNotification (string id)
		{
			await CacheConfig.NormalCache.InvalidateObject<Notification> (id);
		}

		public async Task<int> GetNewNotificationsCount ()
		{
			var notifications = await CacheConfig.NormalCache.GetAllObjects<Notification>();

			return notifications.Where (notification => !notification.Viewed).Count ();
		}

		public async Task<Notification> GetNotifications (string id)
		{
			// Akavache's GetObject fails on a missing key; the catch turns any such failure into
			// null.
			try {
				return await CacheConfig.NormalCache.GetObject <Notification> (id);
			} catch {
				return null;
			}
		}

		public async Task<List<Notification>> GetNotifications ()
		{
			var notifications = await CacheConfig.NormalCache.GetAllObjects<Notification>();

			// Sorted newest first by Date.
			return notifications.OrderByDescending (notification => notification.Date).ToList ();
		}

		public async Task SaveNotification (Notification notification)
		{
			await CacheConfig.NormalCache.InsertObject <Notification>(notification.Id.ToString(), notification);
		}

		/// <summary>
		/// The fixed key "1" means each call overwrites the previous payload, and the caller cannot
		/// await the write.
		/// </summary>
		public async void SetRegistrationId (PushIdRegistrationPayload payload)
		{
			await CacheConfig.NormalCache.InsertObject <PushIdRegistrationPayload>("1", payload);
		}

        public async Task<PushIdRegistrationPayload> GetCurrentRegistration()
        {
            // The read covers every cached payload of this type; since this class writes only key
            // "1", it finds at most one, and FirstOrDefault gives null when none is stored.
            var payload = await CacheConfig.NormalCache.GetAllObjects<PushIdRegistrationPayload>();

            return payload.FirstOrDefault();
        }

		#endregion
	}
}
