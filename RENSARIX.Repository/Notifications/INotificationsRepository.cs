/*
 * Declares storage for notifications and the push registration payload; notifications are keyed by
 * id string.
 */
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Threading.Tasks;
using RENSARIX.Common.Models;

namespace RENSARIX.Repository.Notifications
{
	public interface INotificationsRepository
	{
		void DeleteNotification (string id);

		Task<int> GetNewNotificationsCount ();

		/// <summary>
		/// This overload returns one notification by id, while the parameterless one returns the
		/// whole list.
		/// </summary>
		Task<Notification> GetNotifications (string id);

		Task<List<Notification>> GetNotifications ();

		Task SaveNotification (Notification notification);

        Task<PushIdRegistrationPayload> GetCurrentRegistration();

        void SetRegistrationId(PushIdRegistrationPayload payload);
	}
}
