/*
 * Drives whole app sessions through short text commands and checks two things: which view model
 * the presenter shows, and what reaches the host's recorders. The recorders capture opened links,
 * dialled numbers, region subscriptions and alerts. Each test builds its own AppSession inside a
 * using block. Stored state such as notifications, the unread count and notification settings is
 * read back through repositories resolved from the Mvx container. Restart stands for a later
 * launch on the same data. The private helpers turn table rows and inbox sections into plain
 * values, so the assertions compare short strings and counts.
 */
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
        /// <summary>
        /// Reads one row of the table on the current screen, cast to the row type the caller
        /// expects.
        /// </summary>
        private static T Row<T>(AppSession app, int section, int row) where T : class
        {
            // ScreenAs is given the base table type so this helper works on any table screen; the
            // sections are copied to a list because the source exposes them only as a sequence.
            var table = app.ScreenAs<BaseTableViewModel>().TableSource.Sections.ToList();
            // The detour through object allows a cast from the row's static type to any T. A wrong
            // T throws InvalidCastException, and a section or row index past the end throws
            // ArgumentOutOfRangeException.
            return (T)(object)table[section].Rows.ToList()[row];
        }

        [Fact]
        public void ResourcesTabListsTheBundledLinksAndOpensTheTappedOne()
        {
            using (var app = new AppSession(tutorialDone: true))
            {
                app.Do("tab 1");
                // The bundled resources form a single section with three rows; Single also fails
                // if a second section appears.
                Assert.Equal(3, app.ScreenAs<ResourcesViewModel>().TableSource.Sections.Single().Rows.Count());
                // Tapping row 2 and then row 0 shows in the order of Opened below: the first link
                // recorded is row 2's, the second is row 0's.
                app.Do("tap 0 2");
                app.Do("tap 0 0");

                Assert.Equal(new[] { "https://example.org/alerts-and-freezes", "https://example.org/recovery-steps" },
                    app.Host.WebBrowserTask.Opened);
            }
        }

        [Fact]
        public void ContactTabCallsAPhoneRowAndOpensAnyOtherRowsLink()
        {
            using (var app = new AppSession(tutorialDone: true))
            {
                app.Do("tab 2");
                // Section 0, row 0 carries the localized body text as a string model, ahead of the
                // contact rows.
                Assert.Equal(Localization.GetString(StringKey.PageContactUsBody), Row<TableModelRow<string>>(app, 0, 0).Model);
                Assert.Equal(4, app.ScreenAs<ContactViewModel>().TableSource.Sections.ToList()[1].Rows.Count());
                app.Do("tap 1 1");                 // Support hotline
                app.Do("tap 1 3");                 // Chat with an advisor

                // Dialled holds exactly one number and Opened exactly one link, so the phone row
                // dials without opening a page, and the chat row opens a page without dialling.
                Assert.Equal(new[] { "800-555-0101" }, app.Host.PhoneCallTask.Dialled);
                Assert.Equal(new[] { "https://example.org/chat" }, app.Host.WebBrowserTask.Opened);
            }
        }

        [Fact]
        public void VictimQuestionsFollowTheAnswersAndATerminalAnswerClosesBackToTheGroups()
        {
            using (var app = new AppSession(tutorialDone: true))
            {
                app.Do("tap 1 2");                 // Home: Step 2, are you a victim?
                Assert.Equal(2, app.ScreenAs<VictimQuizViewModel>().TableSource.Sections.Single().Rows.Count());
                app.Do("tap 0 0");                 // Someone used my personal information
                app.Do("tap 1 2");                 // Both: questions q2 and q3 on one screen
                // Choosing "Both" pushes one question screen per question, so two
                // QuestionsViewModel instances sit on the stack at the same time.
                Assert.Equal(2, app.Host.Presenter.Stack.OfType<QuestionsViewModel>().Count());
                Assert.Equal("Chat with an advisor", Row<TableModelRow<ContactLink>>(app, 0, 1).Model.Title);
                app.Do("tap 0 1");                 // the live-chat contact
                app.Do("tap 0 0");                 // the question's text: nothing happens
                app.Do("tap 3 0");                 // Done: no next question

                // Only the chat link is recorded, so tapping the question's text row opened
                // nothing.
                Assert.Equal(new[] { "https://example.org/chat" }, app.Host.WebBrowserTask.Opened);
                Assert.IsType<VictimQuizViewModel>(app.Host.Presenter.Top);
                // After Done, the stack holds two screens with the victim quiz on top, so the
                // question screens pushed above it have been removed.
                Assert.Equal(2, app.Host.Presenter.Stack.Count);
            }
        }

        /// <summary>The inbox's sections as "header: title, title".</summary>
        private static string[] Inbox(AppSession app)
        {
            // Switches to tab 3 on every call, which leaves the session on the inbox for any later
            // ScreenAs call.
            app.Do("tab 3");
            // Each section must be a TableHeaderFooterSection and each row a Notification row,
            // otherwise the casts throw. With no notifications the result is an empty array, which
            // the empty-state test relies on.
            return app.ScreenAs<NotificationsViewModel>().TableSource.Sections
                .Select(s => ((TableHeaderFooterSection)s).Header + ": " + string.Join(", ",
                    s.Rows.Select(r => ((TableModelRow<Notification>)r).Model.MessageTitle)))
                .ToArray();
        }

        private static NotificationSettings StoredSettings()
        {
            // Blocks on the repository's task, so the test reads what is stored at this moment.
            return Mvx.Resolve<ISettingsRepository>().GetNotificationSettings().GetAwaiter().GetResult();
        }

        private static int NewCount(AppSession app)
        {
            // Counts notifications not yet viewed, read straight from the repository instead of
            // from any badge.
            return Mvx.Resolve<INotificationsRepository>().GetNewNotificationsCount().GetAwaiter().GetResult();
        }

        [Fact]
        public void HomeSyncStoresServerNotificationsFromTheFirstLaunchOn()
        {
            using (var app = new AppSession(tutorialDone: true))
            {
                // The first sync of a tutorial-done session stores both served notifications, and
                // both count as new.
                Assert.Equal(new[] { "New: Holiday shopping card skimmers, Tax season scam calls" }, Inbox(app));
                Assert.Equal(2, NewCount(app));
            }
        }

        [Fact]
        public void OpeningANotificationShowsItMarksItViewedAndMovesItToPrevious()
        {
            using (var app = new AppSession(tutorialDone: true))
            {
                // SaveNotification runs inside Host.Run, like the other calls into app services
                // here, and adds a third new notification next to the two served ones.
                app.Host.Run(() => Mvx.Resolve<IPushNotificationService>().SaveNotification("Fraud alert", "Fake calls", ""));
                app.Do("tab 3");
                // Row 1 of the New section is the second served notification, Holiday shopping
                // card skimmers, because the saved Fraud alert is listed first.
                app.Do("tap 0 1");
                // Only checks that the single-notification screen is showing.
                app.ScreenAs<NotificationSingleViewModel>();
                Assert.Equal("Holiday shopping card skimmers", Row<TableModelRow<Notification>>(app, 0, 0).Model.MessageTitle);
                app.Do("tap 0 0");                 // the detail row does nothing
                app.Do("back");

                // The opened item moves to Previous and the other two stay New: three new minus
                // one viewed leaves the count of 2 below.
                Assert.Equal(new[] { "New: Fraud alert, Tax season scam calls", "Previous: Holiday shopping card skimmers" }, Inbox(app));
                Assert.Equal(2, NewCount(app));
            }
        }

        [Fact]
        public void LaterSyncsKeepAStoredNotificationsViewedState()
        {
            using (var app = new AppSession(tutorialDone: true))
            {
                app.Do("tab 3");
                // Opens the first New row, Holiday shopping card skimmers.
                app.Do("tap 0 0");
                app.Do("back");

                // The restart syncs with the server again; the count of 1 shows the sync kept the
                // stored viewed flag instead of resetting it to new.
                app.Restart();
                Assert.Equal(new[] { "New: Tax season scam calls", "Previous: Holiday shopping card skimmers" }, Inbox(app));
                Assert.Equal(1, NewCount(app));
            }
        }

        [Fact]
        public void InboxShowsTheEmptyStateWithoutNotifications()
        {
            using (var app = new AppSession())
            {
                // Before the first sync, a first launch after every served notification: none is stored.
                app.Host.Run(() => { Mvx.Resolve<IProfile>().FirstLaunchDate = DateTime.Now.AddDays(1); Mvx.Resolve<IProfile>().IsTutorialCompleted = true; });
                // Restarts so the changed first-launch date and tutorial flag apply before the
                // first sync runs.
                app.Restart();
                Assert.Empty(Inbox(app));
                // HasContent is false when no notification is listed.
                Assert.False(app.ScreenAs<NotificationsViewModel>().HasContent);
            }
        }

        [Fact]
        public void ReceivedPushIsSavedAndShownAsNew()
        {
            using (var app = new AppSession(tutorialDone: true))
            {
                // The push command passes a title and a body separated by a bar; the alert shown
                // carries the body.
                app.Do("push Fraud alert | Callers ask for gift cards");
                Assert.Equal("Callers ask for gift cards", app.Host.Alerts.Current.Body);
                // Dismisses the alert with its first button.
                app.Do("answer 1");

                app.Restart();
                // After the restart, the pushed notification is stored and listed first under New,
                // ahead of the two served ones, which makes three new.
                Assert.Equal(new[] { "New: Fraud alert, Holiday shopping card skimmers, Tax season scam calls" }, Inbox(app));
                Assert.Equal(3, NewCount(app));
            }
        }

        [Fact]
        public void DataPushFetchesTheServersNotificationAndRaisesTheUnreadCount_AnUnknownIdChangesNothing()
        {
            using (var app = new AppSession(tutorialDone: true))
            {
                // The count is read first, so the later checks compare against it instead of a
                // fixed number.
                var before = NewCount(app);
                app.Do("push id=1001 message_title=Delivery texts");
                // The dashboard output names tab 3 with the unread count in brackets, one more
                // than before the push.
                Assert.Contains("3 Notifications (" + (before + 1) + ")", app.Output);
                // The listed title is the server's text, not the message_title sent in the push,
                // so the notification was fetched by its id.
                Assert.Contains("Fake delivery texts on the rise", Inbox(app)[0]);

                app.Do("push id=unknown message_title=Unknown");
                // A push whose id the server does not know leaves the count at before plus one.
                Assert.Equal(before + 1, NewCount(app));
            }
        }

        [Fact]
        public void SettingsSwitchAndStatePickerStoreTheChoiceAndSubscribeTheRegion()
        {
            using (var app = new AppSession(tutorialDone: true))
            {
                app.Do("run ShowSettingsCommand");
                app.ScreenAs<SettingsViewModel>();

                // Runs EditAvatarCommand on section 0, row 0 and then returns, checking that the
                // settings screen can reach the avatar editor.
                app.Do("row 0 0 EditAvatarCommand");
                app.ScreenAs<EditAvatarViewModel>();
                app.Do("back");
                // Sets the Receive property of the switch row in section 1 to false; the
                // repository reports the change at once.
                app.Do("rowset 1 0 Receive false");
                Assert.False(Mvx.Resolve<ISettingsRepository>().IsNotificationEnabled());

                // Opens the state picker from row 1 of the settings switch section.
                app.Do("tap 1 1");
                app.Do("tap 0 0");                 // the "Select your Region" header: nothing happens
                Assert.Empty(app.Host.PushService.RegionSubscriptions);
                app.Do("tap 1 4");                 // California
                // The region is subscribed under a lowercase topic and the screen then shows the
                // state's display name.
                Assert.Equal(new[] { "california" }, app.Host.PushService.RegionSubscriptions);
                Assert.Contains("Current State: California", app.Output);

                var settings = StoredSettings();
                Assert.Equal("california", settings.GeoTopic);
                // Choosing a region stores the topic but leaves Enabled false, so picking a state
                // does not turn notifications back on.
                Assert.False(settings.Enabled);
            }
        }

        /// <summary>From Home to the bundled intro quiz; the first quiz opens the state picker over it.</summary>
        private static void OpenIntroQuiz(AppSession app)
        {
            // Where no region is stored yet, the state picker opens over the quiz, and the quiz
            // shows once a state is chosen.
            app.Do("tap 1 1");                     // Home: Quizzes
            app.Do("tap 1 0");                     // Identity Theft Quiz
        }

        [Fact]
        public void StatePickerOpenedFromAQuizClosesOnSelect()
        {
            using (var app = new AppSession(tutorialDone: true))
            {
                OpenIntroQuiz(app);
                app.ScreenAs<SettingsViewModel>();
                // Row 2 of the state list is Arizona; the stored title keeps its capital while the
                // subscribed topic is lowercase.
                app.Do("tap 1 2");                 // Arizona

                Assert.Equal(new[] { "arizona" }, app.Host.PushService.RegionSubscriptions);
                // Opened from a quiz, the picker closes itself on selection and leaves the quiz on
                // top.
                Assert.IsType<QuizViewModel>(app.Host.Presenter.Top);
                Assert.Equal("Arizona", StoredSettings().GeoStateTitle);
            }
        }

        [Fact]
        public void AlertsReachTheHostWithTheirButtonsAndTheChosenButtonsActionClosesTheQuiz()
        {
            using (var app = new AppSession(tutorialDone: true))
            {
                OpenIntroQuiz(app);
                app.Do("tap 1 0");                 // a state, so the quiz shows
                app.Do("run QuitCommand");
                // The quit alert offers two buttons in this order, Close and then the quit title;
                // answer numbers below count the buttons from 1.
                Assert.Equal(new[] { Localization.GetString(StringKey.Close), Localization.GetString(StringKey.QuizzQuitButton_Title) },
                    app.Host.Alerts.Current.Buttons.Select(b => b.Title));
                app.Do("answer 1");                // Close: the quiz stays
                Assert.IsType<QuizViewModel>(app.Host.Presenter.Top);

                app.Do("run QuitCommand");
                app.Do("answer 2");
                // The quit button pops the quiz and leaves the quizzes list on top.
                Assert.IsType<QuizzesViewModel>(app.Host.Presenter.Top);
            }
        }

        [Fact]
        public void EveryStringKeyResolvesAfterTheHostsSetup()
        {
            using (var app = new AppSession())
            {
                // Walks every value of StringKey; a null, empty or whitespace string counts as
                // missing, and collecting the keys lets a failure name them.
                var missing = Enum.GetValues(typeof(StringKey)).Cast<StringKey>()
                    .Where(k => string.IsNullOrWhiteSpace(Localization.GetString(k))).ToList();
                Assert.Empty(missing);
            }
        }
    }
}
