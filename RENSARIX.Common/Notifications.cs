using System;

namespace RENSARIX.Common.Models
{
	/// <summary>A message from the server or a push, kept in the cache under its Id.</summary>
	public class Notification
	{
		public string Id { get; set; }

		public string MessageTitle { get; set; }

		public string MessageContent { get; set; }

		public string Location { get; set; }

		/// <summary>When the server sent it, in Unix epoch milliseconds.</summary>
		public double DateSent { get; set; }

		/// <summary>Local date of the notification, set on the client.</summary>
		public DateTime Date { get; set; }

		public bool Viewed { get; set; }
	}

	/// <summary>Body of POST /register and /unregister; also cached as the current registration.</summary>
	public class PushIdRegistrationPayload
	{
		public string PushId { get; set; }

		public bool RegisterStatus { get; set; }

		public string OsName { get; set; }
	}
}

namespace RENSARIX.Common
{
	/// <summary>The user's notification preferences.</summary>
	public class NotificationSettings
	{
		public bool Enabled { get; set; }

		public string Title { get; set; }

		/// <summary>Display name of the chosen state, e.g. "Alabama".</summary>
		public string GeoStateTitle { get; set; }

		/// <summary>Push topic of the chosen state, e.g. "alabama".</summary>
		public string GeoTopic { get; set; }
	}

	/// <summary>A state the user can pick for regional notifications, with its push topic.</summary>
	public class NotificationGeoTopic
	{
		public NotificationGeoTopic(string title, string topicKey)
		{
			Title = title;
			TopicKey = topicKey;
		}

		public string Title { get; set; }

		public string TopicKey { get; set; }
	}
}

namespace RENSARIX.Common.LocalNotifications
{
	/// <summary>Local reminders that a quiz becomes available.</summary>
	public interface IMvxLocalNotification
	{
		/// <summary>Schedules a reminder for the quiz at the given local time.</summary>
		void AddNotification(string quizId, DateTime fireDate);

		void ClearAllLocalNotifications();

		bool HasNotifications();

		DateTime FirstNotificationDate();
	}
}
