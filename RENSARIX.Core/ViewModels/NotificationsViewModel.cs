/*
 * Loads notifications from the repository, sorts them newest first and splits them into a "New"
 * section of unviewed items and a "Previous" section of viewed ones. A shared loading id makes
 * sure only the latest of overlapping loads publishes its sections. RefreshData starts a new load.
 * Selecting a notification row opens the single-notification view for that notification.
 * HasContent tells whether the last published load produced any section.
 */
using RENSARIX.Common.Models;
using RENSARIX.Repository.Notifications;
using Eltalia.MvvmCross.Plugins.Localization;
using Eltalia.MvvmCross.Tables;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MvvmCross.Plugins.Messenger;
using MvvmCross.Core.ViewModels;

namespace RENSARIX.Core.ViewModels
{
    public class NotificationsViewModel : BaseTableViewModel
    {
        INotificationsRepository _notificationsRepository;

        private MvxSubscriptionToken _notificationsUpdateMessageToken;

        /// <summary>
        /// Starts true, so HasContent reports content until the first load publishes its result.
        /// </summary>
        private bool _hasContent = true;
        public bool HasContent
        {
            get
            {
                return _hasContent;
            }
            protected set
            {
                _hasContent = value;
                RaisePropertyChanged(() => HasContent);
            }
        }

        public NotificationsViewModel(INotificationsRepository notificationsRepository)
        {
            _notificationsRepository = notificationsRepository;
            ViewTitle = Localization.GetString(Eltalia.MvvmCross.Plugins.Localization.StringKey.NotificationsTitle);
        }

        public void RefreshData()
        {
            LoadTableData();
        }

        protected override void HandleItemSelectedCommand(ITableRow tableRow)
        {
            // Rows of any other type are ignored.
            if (tableRow is TableModelRow<Notification>)
            {
                Notification notification = ((TableModelRow<Notification>)tableRow).Model;

                ShowViewModel<NotificationSingleViewModel>(new NotificationSingleInitModel(notification).ToBundle());
            }
        }

        protected override async void LoadTableData()
        {
            // Each load stores a fresh id in the shared currentLoadingId. If RefreshData runs
            // again while an earlier load is still awaiting the repository, the earlier load finds
            // a different id at the end and drops its sections.
            Guid loadingId = Guid.NewGuid();
            currentLoadingId = loadingId;
            // The table is cleared at once, so it stays empty while the repository call is
            // pending.
            TableSource.Clear();

            List<ITableSection> sections = new List<ITableSection>();

            List<Notification> notifications = await _notificationsRepository.GetNotifications();
            // The ordering is applied inside each section. For example, unviewed dates 3, 1, 2 are
            // listed as 3, 2, 1.
            var notificationsOrdered = notifications.OrderByDescending(n => n.Date);
            // A section is added only when it would have at least one row. With no notifications,
            // sections stays empty and HasContent becomes false.
            if (notifications.Exists(notification => notification.Viewed == false))
            {
                var newSection = new TableHeaderFooterSection() { Header = "New" };
                newSection.AddRange(notificationsOrdered.Where(n => n.Viewed == false).Select(n => new TableModelRow<Notification>() { TypeIdentifier = TableRowType.NotificationRow, Selectable = true, Model = n }));
                sections.Add(newSection);
            }

            if (notifications.Exists(notification => notification.Viewed == true))
            {
                var previousSection = new TableHeaderFooterSection() { Header = "Previous" };
                previousSection.AddRange(notificationsOrdered.Where(n => n.Viewed == true).Select(n => new TableModelRow<Notification>() { TypeIdentifier = TableRowType.NotificationRow, Selectable = true, Model = n }));
                sections.Add(previousSection);
            }

            if (loadingId == currentLoadingId)
            {
            TableSource.Sections = sections;
                HasContent = sections.Any();
            }
            else
            {
                sections.Clear();
            }
        }
    }
}
