/*
 * Extension formatting a date in local time as full month name, day and year.
 */
using System;
using RENSARIX.Common.Models;
using RENSARIX.Repository.Notifications;
using RENSARIX.Core.ViewModels;

namespace RENSARIX.Core
{
	public static class Util
	{
		public static string ToActionTakenDate(this DateTime dateTime)
		{
			return dateTime.ToLocalTime().ToString("MMMM d, yyyy");
		}
	}
}
