/*
 * Synchronous contract for subscribing to global and local push topics, saving a notification's
 * title, body and location, and reporting whether the platform is Android.
 */
namespace RENSARIX.Core.RestService
{
	public interface IPushNotificationService
	{
		void SubscribeToGlobalPush(string deviceId);

		void SubscribeToLocalPush(string localTopic);

		void UnsubscribeFromLocalPush(string localTopic);

		void SaveNotification(string title, string body, string location);

		bool IsAndroid();
	}
}
