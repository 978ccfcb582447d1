using System;
using System.Collections.Generic;
using RENSARIX.Common.Models;

namespace RENSARIX.Common
{
	public class Avatar
	{
		public int Id { get; set; }

		/// <summary>Drawable name, e.g. "avatar_0".</summary>
		public string ImageName { get; set; }
	}

	/// <summary>Token returned by POST /login and sent with authenticated calls.</summary>
	public class AuthToken
	{
		public string Token { get; set; }

		/// <summary>Expiry time in UTC.</summary>
		public DateTime ExpiresAt { get; set; }

		/// <summary>True when a token is present and has not expired yet.</summary>
		public bool IsValid()
		{
			if (string.IsNullOrEmpty(Token))
			{
				return false;
			}

			var expiresAtUtc = ExpiresAt.Kind == DateTimeKind.Local
				? ExpiresAt.ToUniversalTime()
				: DateTime.SpecifyKind(ExpiresAt, DateTimeKind.Utc);

			return expiresAtUtc > DateTime.UtcNow;
		}
	}

	/// <summary>Body of POST /login. The property names are the JSON names.</summary>
	public class LoginPayload
	{
		public string userName { get; set; }

		public string password { get; set; }
	}

	/// <summary>Quizzes waiting to be announced, and whether the quiz list should be opened.</summary>
	public interface IQuizQueue
	{
		/// <summary>Set when the app was opened from a quiz reminder; the next screen opens the quiz list.</summary>
		bool ShowQuizzes { get; set; }

		bool HasQuizzes { get; }

		void Enqueue(List<Quiz> quizzes);

		/// <summary>Returns every queued quiz, oldest first, and empties the queue.</summary>
		List<Quiz> DequeueAll();
	}

	/// <summary>Conversions between DateTime and Unix epoch milliseconds.</summary>
	public static class Number_DateTime
	{
		static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		static readonly double MinMilliseconds = (DateTime.MinValue - UnixEpoch).TotalMilliseconds;
		static readonly double MaxMilliseconds = (DateTime.MaxValue - UnixEpoch).TotalMilliseconds;

		/// <summary>
		/// Local time of a Unix epoch milliseconds value. Values outside the DateTime range give
		/// DateTime.MinValue or DateTime.MaxValue.
		/// </summary>
		public static DateTime ToDateTime(this double unixMilliseconds)
		{
			if (double.IsNaN(unixMilliseconds) || unixMilliseconds <= MinMilliseconds)
			{
				return DateTime.MinValue;
			}
			if (unixMilliseconds >= MaxMilliseconds)
			{
				return DateTime.MaxValue;
			}

			return UnixEpoch.AddMilliseconds(unixMilliseconds).ToLocalTime();
		}

		/// <summary>
		/// Unix epoch milliseconds of a DateTime. Local and unspecified times are taken as local
		/// time, as DateTime.ToUniversalTime does.
		/// </summary>
		public static long DateTimeToUnixMiliseconds(this DateTime dateTime)
		{
			var utc = dateTime.Kind == DateTimeKind.Utc ? dateTime : dateTime.ToUniversalTime();

			return (long)Math.Floor((utc - UnixEpoch).TotalMilliseconds);
		}
	}
}
