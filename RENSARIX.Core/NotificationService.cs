/*
 * Fetches notifications from the server by authenticated GET: one by id, all of them, or a chosen
 * set.
 */
using System;
using RENSARIX.Common.Models;
using System.Threading.Tasks;
using System.Collections.Generic;
using RENSARIX.Repository.Notifications;

namespace RENSARIX.Core
{
	public class NotificationService : BaseService, INotificationService
	{
		private INotificationsRepository _notificationRepository;

		public NotificationService(INotificationsRepository notificationRepository)
		{
			_notificationRepository = notificationRepository;
		}

		public async Task<Notification> GetNotification(string notificationId)
		{
			// The id is appended to the path as given.
			var notification = await this.AuthenticatedGet<Notification>("/notifications/" + notificationId);
			return notification;
		}

		public async Task<List<Notification>> GetAllNotifications()
		{
			// Same path as the filtered call, but without parameters.
			var notification = await this.AuthenticatedGet<List<Notification>>("/notifications");
			return notification;
		}

		public async Task<List<Notification>> GetNotifications(List<string> notificationIds)
		{
			var parameters = new List<KeyValuePair<string, string>>();
			// Each id becomes its own notificationIds pair, so an empty list sends none and
			// duplicate ids repeat.
			foreach (var notificationId in notificationIds)
			{
				parameters.Add(new KeyValuePair<string, string>("notificationIds", notificationId));
			}
			var notification = await this.AuthenticatedGet<List<Notification>>("/notifications", parameters);
			return notification;
		}
	}
}
