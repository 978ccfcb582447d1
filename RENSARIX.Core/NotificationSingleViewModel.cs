/*
 * Shows one notification from the bundle as a single details row. On start it marks the
 * notification viewed, saves it and broadcasts a refresh.
 */
using System;
using Eltalia.MvvmCross.Tables;
using System.Collections.Generic;
using RENSARIX.Repository.Notifications;
using MvvmCross.Platform;
using MvvmCross.Plugins.Messenger;
using RENSARIX.Common.Models;
using MvvmCross.Core.ViewModels;
using Eltalia.MvvmCross.Plugins.Localization;
using RENSARIX.Core.ViewModels;

namespace RENSARIX.Core
{
	public class NotificationSingleViewModel : BaseTableViewModel
	{
		private Notification _notification;

		public NotificationSingleViewModel() : base()
		{
			// The title is fixed at construction from the localized notification string.
			ViewTitle = Localization.GetString(StringKey.Notification);
		}

		protected override void InitFromBundle(IMvxBundle parameters)
		{
			base.InitFromBundle(parameters);
			if (parameters != null)
			{
				var model = BaseInitModel.FromBundle<NotificationSingleInitModel>(parameters);
				if (model != null)
				{
					_notification = model.Notification;
				}
			}
		}

		public async override void Start()
		{
			base.Start();

			if (_notification != null)
			{
				_notification.Viewed = true;
				// Publishing waits for the save, so subscribers that reload from the repository
				// see the viewed flag.
				await Mvx.Resolve<INotificationsRepository>().SaveNotification(_notification);

				Mvx.Resolve<IMvxMessenger>().Publish(new NotificationRefreshMessage(_notification));
			}
		}

		protected override void LoadTableData()
		{
			// Without a notification the table stays empty.
			if (_notification == null) return;
			var tableSections = new List<ITableSection>();

			var notificationDetailsSection = new TableSection()
			{
				new TableModelRow<Notification>()
				{
					// The only row is not selectable, matching the empty selection handler below.
					TypeIdentifier = TableRowType.NotificationDetailsRow,
					Model = _notification,
					Selectable = false
				}
			};

			tableSections.Add(notificationDetailsSection);

			TableSource.AddRange(tableSections);
		}

		protected override void HandleItemSelectedCommand(ITableRow tableRow)
		{
		}
	}
}
