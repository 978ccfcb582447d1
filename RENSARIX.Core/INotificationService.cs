/*
 * Fetches notifications asynchronously by one id, by a list of ids, or all at once.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using RENSARIX.Common.Models;
namespace RENSARIX.Core
{
	public interface INotificationService
	{
		Task<Notification> GetNotification(string notificationId);
		Task<List<Notification>> GetNotifications(List<string> notificationIds);
		Task<List<Notification>> GetAllNotifications();
	}
}
