/*
 * Declares notification settings storage, plus a synchronous enabled check for callers that cannot
 * await.
 */
using System.Threading.Tasks;
using RENSARIX.Common;

namespace RENSARIX.Repository
{
	public interface ISettingsRepository
	{
        bool IsNotificationEnabled();

		Task<NotificationSettings> GetNotificationSettings ();

		Task SaveNotificationSettings (NotificationSettings notificationSettings);
	}
}
