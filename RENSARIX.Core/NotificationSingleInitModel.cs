/*
 * Bundle payload that hands one notification to the single notification screen.
 */
using RENSARIX.Common.Models;
using RENSARIX.Core.ViewModels;

namespace RENSARIX.Core
{
	public class NotificationSingleInitModel : BaseInitModel
	{
		public Notification Notification { get; set; }

		public NotificationSingleInitModel(Notification notification)
		{
			Notification = notification;
		}
	}
}
