using System;
using System.Linq;
using Eltalia.MvvmCross.Plugins.Localization;
using Eltalia.MvvmCross.Tables;
using MvvmCross.Platform;
using RENSARIX.Common;
using RENSARIX.Common.Models;
using RENSARIX.Core;
using RENSARIX.Core.RestService;
using RENSARIX.Core.ViewModels;
using RENSARIX.Repository;
using RENSARIX.Repository.Notifications;
using Xunit;

namespace RENSARIX.Tests
{
    /// <summary>
    /// Resources, contact us, victim questions, notifications and settings, each run in the host from
    /// the app's start on the stand-in server and the bundled data, as a person taps through them.
    /// </summary>
    public class ContentJobsTests
    {
        private static T Row<T>(AppSession app, int section, int row) where T : class
        {
            var table = app.ScreenAs<BaseTableViewModel>().TableSource.Sections.ToList();
            return (T)(object)table[section].Rows.ToList()[row];
        }

        /// <summary>The inbox's sections as "header: title, title".</summary>
        private static string[] Inbox(AppSession app)
        {
            app.Do("tab 3");
            return app.ScreenAs<NotificationsViewModel>().TableSource.Sections
                .Select(s => ((TableHeaderFooterSection)s).Header + ": " + string.Join(", ",
                    s.Rows.Select(r => ((TableModelRow<Notification>)r).Model.MessageTitle)))
                .ToArray();
        }

        private static int NewCount(AppSession app)
        {
            return Mvx.Resolve<INotificationsRepository>().GetNewNotificationsCount().GetAwaiter().GetResult();
        }

        /// <summary>A session whose first launch was on 20 Nov 2026, after one server notification and before another.</summary>
        private static AppSession LaunchedOn20November()
        {
            var app = new AppSession(tutorialDone: true);
            app.Host.Run(() => Mvx.Resolve<IProfile>().FirstLaunchDate = new DateTime(2026, 11, 20));
            app.Restart();
            return app;
        }

        [Fact]
        public void HomeSyncStoresServerNotificationsFromTheFirstLaunchOn()
        {
            using (var app = LaunchedOn20November())
            {
                Assert.Equal(new[] { "New: Holiday shopping card skimmers" }, Inbox(app));
                Assert.Equal(1, NewCount(app));
            }
        }

        [Fact]
        public void OpeningANotificationShowsItMarksItViewedAndMovesItToPrevious()
        {
            using (var app = LaunchedOn20November())
            {
                app.Host.Run(() => Mvx.Resolve<IPushNotificationService>().SaveNotification("Fraud alert", "Fake calls", ""));
                app.Do("tab 3");
                app.Do("tap 0 1");
                var detail = app.ScreenAs<NotificationSingleViewModel>();
                Assert.Equal("Holiday shopping card skimmers", Row<TableModelRow<Notification>>(app, 0, 0).Model.MessageTitle);
                app.Do("tap 0 0");                 // the detail row does nothing
                app.Do("back");

                Assert.Equal(new[] { "New: Fraud alert", "Previous: Holiday shopping card skimmers" }, Inbox(app));
                Assert.Equal(1, NewCount(app));
            }
        }

        [Fact]
        public void LaterSyncsKeepAStoredNotificationsViewedState()
        {
            using (var app = LaunchedOn20November())
            {
                app.Do("tab 3");
                app.Do("tap 0 0");
                app.Do("back");

                app.Restart();
                Assert.Equal(new[] { "Previous: Holiday shopping card skimmers" }, Inbox(app));
                Assert.Equal(0, NewCount(app));
            }
        }

        [Fact]
        public void InboxShowsTheEmptyStateWithoutNotifications()
        {
            using (var app = new AppSession(tutorialDone: true))
            {
                Assert.Empty(Inbox(app));
                Assert.False(app.ScreenAs<NotificationsViewModel>().HasContent);
            }
        }

        [Fact]
        public void ReceivedPushIsSavedAndShownAsNew()
        {
            using (var app = new AppSession(tutorialDone: true))
            {
                app.Do("push Fraud alert | Callers ask for gift cards");
                Assert.Equal("Callers ask for gift cards", app.Host.Alerts.Current.Body);
                app.Do("answer 1");

                app.Restart();
                Assert.Equal(new[] { "New: Fraud alert" }, Inbox(app));
                Assert.Equal(1, NewCount(app));
            }
        }

        [Fact]
        public void SettingsSwitchAndStatePickerStoreTheChoiceAndSubscribeTheRegion()
        {
            using (var app = new AppSession(tutorialDone: true))
            {
                app.Do("run ShowSettingsCommand");
                app.ScreenAs<SettingsViewModel>();

                app.Do("rowset 1 0 Receive false");
                Assert.False(Mvx.Resolve<ISettingsRepository>().IsNotificationEnabled());

                app.Do("tap 1 1");
                app.Do("tap 0 0");                 // the "Select your Region" header: nothing happens
                Assert.Empty(app.Host.PushService.RegionSubscriptions);
                app.Do("tap 1 4");                 // California
                Assert.Equal(new[] { "california" }, app.Host.PushService.RegionSubscriptions);
                Assert.Contains("Current State: California", app.Output);

                var settings = Mvx.Resolve<ISettingsRepository>().GetNotificationSettings().Result;
                Assert.Equal("california", settings.GeoTopic);
                Assert.False(settings.Enabled);
            }
        }

        [Fact]
        public void EveryStringKeyResolvesAfterTheHostsSetup()
        {
            using (var app = new AppSession())
            {
                var missing = Enum.GetValues(typeof(StringKey)).Cast<StringKey>()
                    .Where(k => string.IsNullOrWhiteSpace(Localization.GetString(k))).ToList();
                Assert.Empty(missing);
            }
        }
    }
}
