/*
 * Keeps push-notification state in the Akavache NormalCache under fixed keys: the topic string,
 * the device id and the global push token. Readers catch any failure, such as a missing key, and
 * fall back to "none", an empty string or false. SaveNotification is separate: it builds an
 * unviewed Notification from the current time and hands it to the repository resolved from the
 * MvvmCross container.
 */
using RENSARIX.Repository;
using RENSARIX.Repository.Notifications;
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using RENSARIX.Common.Models;
using Akavache;

namespace RENSARIX.Core.RestService
{
	public class BasePushNotificationService : BaseService
	{
		public static string GlobalPushKey = "GlobalPushKey";
		public static string TopicKey = "TopicKey";
		/// <summary>
		/// Returned by GetTopicString when no topic can be read.
		/// </summary>
		public static string NullTopicValue = "none";
        public static string DeviceIdKey = "DeviceIdKey";

        protected void StoreTopicString(string topic)
        {
            CacheConfig.NormalCache.InsertObject(TopicKey, topic);
		}

		protected void StoreDeviceId(string deviceId)
        {
            CacheConfig.NormalCache.InsertObject(DeviceIdKey, deviceId);
        }

		protected async Task<string> GetTopicString()
        {
            string topic;
			try
			{
                topic = await CacheConfig.NormalCache.GetObject<string>(TopicKey);
			}
			catch
			{
				topic = NullTopicValue;
			}
			return topic;
		}

		protected async Task<string> GetCachedDeviceId()
        {
            string deviceId;
			try
			{
                deviceId = await CacheConfig.NormalCache.GetObject<string>(DeviceIdKey);
			}
			catch
			{
				deviceId = "";
			}
            return deviceId;
		}

		protected void StoreGlobalPushToken(string deviceId)
        {
            CacheConfig.NormalCache.InsertObject(GlobalPushKey, deviceId);
		}

		/// <summary>
		/// True only when the cached global token equals the given id. A missing key or a null
		/// cached value makes the call throw, so it yields false.
		/// </summary>
		protected async Task<bool> IsSubscribedToGlobalPush(string deviceId)
		{
			try
			{
                string cachedNotificationToken = await CacheConfig.NormalCache.GetObject<string>(GlobalPushKey);
				return cachedNotificationToken.Equals(deviceId);
			}
			catch
			{
				return false;
			}
		}

		public void SaveNotification(string title, string body, string location)
		{
			DateTime dateTime = DateTime.Now.ToLocalTime();
			// The tick count serves both as the notification id, in its string form, and as
			// DateSent.
			double ticks = dateTime.Ticks;
			string notificationId = ticks.ToString();
			INotificationsRepository notificationsRepository =
			                 MvvmCross.Platform.Mvx.Resolve<INotificationsRepository>();
			Notification newNotification = new Notification
			{
				Id = notificationId,
				Date = dateTime,
				MessageTitle = title,
				MessageContent = body,
				Location = location,
				Viewed = false,
				DateSent = ticks
			};
			notificationsRepository.SaveNotification(newNotification);
		}
	}
}
