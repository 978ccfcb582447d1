/*
 * Drives the whole app through AppSession with typed host commands (tab, tap, rowset, set, run,
 * answer) and checks the case-log screens, the "caselog" file in the session's data folder, the
 * share, browser and phone tasks, and the case-log repository called directly. Tests seed that
 * file with WriteEntries, oldest entry first, either before the tab is first opened or followed by
 * Restart. They read it back with Saved after Save, which waits for the CaseLogSavedMessage that
 * follows the background write. Until polls for results the app computes on the thread pool, such
 * as search results and phone-number maps. Row, Titles and SearchTitles index table sections and
 * rows as "tap" and "rowset" do, so "tap 1 2" and Row(tab, 1, 2) name the same row.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Eltalia.MvvmCross.Tables;
using MvvmCross.Platform;
using MvvmCross.Plugins.Messenger;
using Newtonsoft.Json;
using RENSARIX.Common.Models;
using RENSARIX.Core;
using RENSARIX.Core.ViewModels;
using RENSARIX.Host;
using RENSARIX.Repository;
using Xunit;

namespace RENSARIX.Tests
{
    /// <summary>
    /// The case log from the dashboard's case-log tab (tab 4) on the bundled case-log data: the tab,
    /// export, adding a case log (browse and search), the category drill-down, recording actions and
    /// saving, and the common contacts.
    /// </summary>
    public class CaseLogJobsTests
    {
        /// <summary>
        /// Two entries give three rows in section 1: the newest first, then the older, then one
        /// placeholder. A later test shows one entry padded with two placeholders, so the list is
        /// filled out to three rows.
        /// </summary>
        [Fact]
        public void CaseLogTab_ShowsNewestEntriesPaddedWithPlaceholders_AndOpensAddOrEdit()
        {
            using (var s = new AppSession(tutorialDone: true))
            {
                // The file holds the entries oldest first, so "newer" is written last and is
                // expected at the top of the tab.
                WriteEntries(s, Entry("older", "Older entry"), Entry("newer", "Newer entry"));

                s.Do("tab 4");
                var tab = s.ScreenAs<CaseLogViewModel>();
                Assert.Equal(new[] { "Newer entry", "Older entry", "Tap here to add a case log" }, Titles(tab, 1));
                Assert.Equal(TableRowType.CaseLogRow, Row(tab, 1, 0).TypeIdentifier);
                Assert.Equal(TableRowType.PlaceholderCategoryRow, Row(tab, 1, 2).TypeIdentifier);
                Assert.Equal(TableRowType.ExportButtonRow, Row(tab, 2, 0).TypeIdentifier);

                // Row 2 is the placeholder. Tapping it and running AddCaseLogCommand must both
                // open the add screen.
                s.Do("tap 1 2");
                Assert.IsType<AddCaseLogViewModel>(s.Screen);
                s.Do("back");
                s.Do("run AddCaseLogCommand");
                Assert.IsType<AddCaseLogViewModel>(s.Screen);
                s.Do("back");

                s.Do("tap 1 0");
                // The actions screen takes its title from the entry's subtitle, which Entry builds
                // as the title plus " subtitle".
                Assert.Equal("Newer entry subtitle", s.ScreenAs<CaseLogActionsViewModel>().ViewTitle);
            }
        }

        [Fact]
        public void Export_SharesTheFlattenedEntries_FromTabAndSettings_OrAlertsWhenNothingIsSaved()
        {
            using (var s = new AppSession(tutorialDone: true))
            {
                s.Do("tab 4");
                s.Do("tap 2 0");
                // No caselog file has been written yet, so the export button raises an alert and
                // nothing is shared.
                Assert.Equal("There are no case log entries to export.", s.Host.Alerts.Current.Body);
                Assert.Empty(s.Host.ShareTask.Shared);
                s.Do("answer 1");

                var entries = new[] { Entry("a", "First entry"), Entry("b", "Second entry") };
                WriteEntries(s, entries);
                // The entries are written behind the running app, so the app is started again on
                // the same data folder before the tab is reopened.
                s.Restart();
                s.Do("tab 4");
                s.Do("tap 2 0");
                // The tab lists entries newest first, so the expected text flattens the
                // oldest-first array reversed: "b" then "a".
                var expected = CaseLogUtils.FlattenCaseLogs(entries.Reverse().ToList());
                Assert.Equal(new[] { expected }, s.Host.ShareTask.Shared);

                s.Do("tab 0");
                s.Do("run ShowSettingsCommand");
                Assert.Equal(TableRowType.ExportButtonRow, Row(s.ScreenAs<SettingsViewModel>(), 2, 0).TypeIdentifier);
                s.Do("tap 2 0");
                // Settings has its own export row at section 2, row 0. Tapping it shares the same
                // text a second time, so Shared holds two equal strings.
                Assert.Equal(new[] { expected, expected }, s.Host.ShareTask.Shared);
            }
        }

        [Fact]
        public void AddCaseLog_BrowsesTheCategoryTreeWithoutDuplicates_AndSearchWalksToTheSelectedResult()
        {
            using (var s = new AppSession(tutorialDone: true))
            {
                s.Do("tab 4");
                s.Do("run AddCaseLogCommand");
                // The add screen is closed and opened again before its list is checked, so a top
                // list filled twice would show eight categories instead of four.
                s.Do("run CloseButtonCommand");
                s.Do("run AddCaseLogCommand");
                var add = s.ScreenAs<AddCaseLogViewModel>();
                Assert.Equal(new[] { "Credit reporting agencies", "Banks and credit card companies", "Police and government", "Other steps I took" }, Titles(add, 1));

                s.Do("tap 1 0");
                Assert.Equal(new[] { "Credit bureau A", "Credit bureau B", "Credit bureau C" }, Titles(s.ScreenAs<CaseLogCategoryViewModel>(), 0));
                s.Do("tap 0 0");
                // Row 0 of section 1 opens the bureaus and the first bureau opens its contact
                // methods: two levels of drill-down.
                Assert.Equal(new[] { "Phone call", "Online or by mail" }, Titles(s.ScreenAs<CaseLogCategoryViewModel>(), 0));
                s.Do("back");
                s.Do("back");

                s.Do("run SearchBarSelectedCommand");
                Assert.True(add.SearchBarFocused);
                s.Do("set SearchText zzz");
                // Search runs off the host's thread, so the test waits for a section to appear.
                // "zzz" must give one section with no rows, not no section.
                Until(s, () => add.SearchResults.Sections != null && add.SearchResults.Sections.Any());
                Assert.Empty(add.SearchResults.Sections.Single().Rows);
                // Three quick changes imitate typing. Only the results for "phone" are expected:
                // one "Phone call" under each bureau, in bureau order.
                s.Host.Run(() => { add.SearchText = "p"; add.SearchText = "ph"; add.SearchText = "phone"; }); // typed key by key
                Until(s, () => add.SearchResults.Sections.Single().Rows.Any());
                Assert.Equal(new[] { "Phone call", "Phone call", "Phone call" }, SearchTitles(add));
                // Row 2 is the third bureau's result. Selecting it goes straight to that leaf's
                // actions, and the saved entry records the whole path as its categories.
                s.Do("run SearchItemSelectedCommand SearchResults 0 2");
                var actions = s.ScreenAs<CaseLogActionsViewModel>();
                Assert.Equal(new[] { "Placed a fraud alert", "Froze my credit", "Requested my credit report" }, Titles(actions, 0));
                s.Do("rowset 0 0 Checked true");
                Save(s);
                Assert.Equal(new[] { "Credit reporting agencies", "Credit bureau C", "Phone call" }, Saved(s).Single().Categories.Select(c => c.Title));

                s.Do("run AddCaseLogCommand");
                add = s.ScreenAs<AddCaseLogViewModel>();
                s.Do("set SearchText phone");
                s.Do("run ClearSearchCommand");
                // Clearing and then cancelling leaves an empty search text and an unfocused bar on
                // the same add screen.
                s.Do("run CancelSelectedCommand");
                Assert.Equal(string.Empty, add.SearchText);
                Assert.False(add.SearchBarFocused);
            }
        }

        [Fact]
        public void AddCaseLog_SubcategoriesFileWithSeveralLists_EachContactGetsItsOwnList()
        {
            using (var s = new AppSession(tutorialDone: true))
            {
                // The bundled assets with a second list in front of the one the credit bureaus name.
                var assets = Path.Combine(s.DataFolder, "assets");
                Directory.CreateDirectory(assets);
                foreach (var file in Directory.GetFiles(s.Host.AssetsFolder))
                {
                    File.Copy(file, Path.Combine(assets, Path.GetFileName(file)));
                }
                var lists = JsonConvert.DeserializeObject<List<CaseLogCategory>>(File.ReadAllText(Path.Combine(assets, "caseLogSubcategories.json")));
                lists.Insert(0, new CaseLogCategory { Id = "letters", Categories = { new CaseLogCategory { Id = "letters.sent", Title = "Sent a letter" } } });
                File.WriteAllText(Path.Combine(assets, "caseLogSubcategories.json"), JsonConvert.SerializeObject(lists));
                // This second host runs on the session's data folder with the edited assets. Its
                // output is discarded, so it is driven with its own CommandInterpreter instead of
                // s.Do.
                var host = new HostSetup(new HostOptions { Server = s.ServerAddress, DataFolder = s.DataFolder, AssetsFolder = assets }, TextWriter.Null);
                host.Start();
                var commands = new CommandInterpreter(host, TextWriter.Null);

                commands.Execute("tab 4");
                commands.Execute("run AddCaseLogCommand");
                commands.Execute("tap 1 0");
                commands.Execute("tap 0 0");
                // The bureau must still open its own two contact methods, not the inserted "Sent a
                // letter" list, and the host must record no unhandled exception.
                Assert.Equal(new[] { "Phone call", "Online or by mail" }, Titles((CaseLogCategoryViewModel)host.Presenter.Active, 0));
                Assert.Empty(host.Ui.UnhandledExceptions);
            }
        }

        [Fact]
        public async Task AddCaseLog_SearchResultTappedBeforeTheCategoriesLoad_IsIgnored()
        {
            using (var s = new AppSession(tutorialDone: true))
            {
                s.Do("tab 4");
                // Takes a real search result straight from the repository, without going through
                // the screen's search bar.
                var result = (await Mvx.Resolve<ICaseLogRepository>().Search("phone call", CancellationToken.None)).First();
                var add = Mvx.IocConstruct<AddCaseLogViewModel>(); // not started: its top-level categories are not loaded yet
                // Selecting on a view model that was never started must neither throw nor
                // navigate, so the case-log tab stays on screen.
                s.Host.Run(() => add.SearchItemSelectedCommand.Execute(new TableModelRow<SearchResultCategory> { Model = result }));
                Assert.Empty(s.Host.Ui.UnhandledExceptions);
                Assert.IsType<CaseLogViewModel>(s.Screen);
            }
        }

        [Fact]
        public void CategoryDrillDown_PreconditionRevealsSubcategories_OtherCategoryTakesAName_CommonContactsAndPhones()
        {
            using (var s = new AppSession(tutorialDone: true))
            {
                s.Do("tab 4");
                s.Do("run AddCaseLogCommand");
                s.Do("tap 1 0");
                s.Do("tap 0 0");
                var bureau = s.ScreenAs<CaseLogCategoryViewModel>();
                // The map has two keys: the app's own contact, read in the background, and the
                // bureau's own number. The test waits until both are present.
                Until(s, () => bureau.PhoneNumberMap.Count == 2); // the RENSARIX contact is read in the background
                Assert.Equal(new Dictionary<string, string> { { "RENSARIX", "800-555-0100" }, { "Credit bureau A", "800-555-0131" } }, bureau.PhoneNumberMap);
                s.Do("back");
                s.Do("back");

                // The banks category shows one section until its precondition row, row 0, is
                // ticked. Ticking adds section 1 with the subcategories and section 2 with common
                // contacts, and unticking removes them again.
                s.Do("tap 1 1");
                var banks = s.ScreenAs<CaseLogCategoryViewModel>();
                Assert.Single(banks.TableSource.Sections);
                s.Do("rowset 0 0 Checked true");
                Assert.Equal(new[] { "Bank account", "Credit card", "Another bank or card company" }, Titles(banks, 1));
                s.Do("rowset 0 0 Checked false");
                Assert.Single(banks.TableSource.Sections);
                s.Do("rowset 0 0 Checked true");

                s.Do("tap 2 0");
                Assert.IsType<CommonContactsViewModel>(s.Screen);
                s.Do("back");
                s.Do("tap 1 0");
                Assert.Equal("Bank account", s.ScreenAs<CaseLogActionsViewModel>().ViewTitle);
                s.Do("back");

                s.Do("tap 1 2");
                // Row 0 of "Another bank or card company" asks for a name in an "Other Category"
                // alert. Answer 2 with text gives an actions screen titled with that text, and
                // saving stores the text as the last category.
                s.Do("tap 0 0");
                Assert.Equal("Other Category", s.Host.Alerts.Current.Title);
                s.Do("answer 2 Hometown Credit Union");
                var actions = s.ScreenAs<CaseLogActionsViewModel>();
                Assert.Equal("Hometown Credit Union", actions.ViewTitle);
                Assert.Equal(new[] { "Called the fraud department", "Closed or froze the account", "Sent a dispute letter" }, Titles(actions, 0));
                s.Do("rowset 0 1 Checked true");
                Save(s);
                Assert.Equal(new[] { "Banks and credit card companies", "Another bank or card company", "Hometown Credit Union" }, Saved(s).Single().Categories.Select(c => c.Title));
            }
        }

        [Fact]
        public void ActionsAndSave_RecordsTickedActionsAndCustomActions_ReopensAsSaved_AndReplacesOnSaveAgain()
        {
            using (var s = new AppSession(tutorialDone: true))
            {
                s.Do("tab 4");
                s.Do("run AddCaseLogCommand");
                s.Do("tap 1 0");
                s.Do("tap 0 0");
                s.Do("tap 0 0");
                var actions = s.ScreenAs<CaseLogActionsViewModel>();
                // Ticking action 0 inserts its data rows, "Confirmation number" and "Notes", right
                // after it. The later actions shift to rows 3 and 4.
                s.Do("rowset 0 0 Checked true");
                Assert.Equal(new[] { "Placed a fraud alert", "Confirmation number", "Notes", "Froze my credit", "Requested my credit report" }, Titles(actions, 0));
                s.Do("rowset 0 1 Input CONF-1");
                s.Do("rowset 0 0 Date 2024-03-05");
                // Row 3 is now "Froze my credit". Ticking it prompts to open a site, and answer 1
                // opens it in the browser task.
                s.Do("rowset 0 3 Checked true");
                Assert.Equal("Open this site? https://example.org/credit-freeze", s.Host.Alerts.Current.Body);
                s.Do("answer 1");
                Assert.Equal(new[] { "https://example.org/credit-freeze" }, s.Host.WebBrowserTask.Opened);
                // Ticking row 3 also inserted its own notes row at row 4. That is why this text is
                // saved as Actions[1].Notes, the notes of the second taken action.
                s.Do("rowset 0 4 Input In the desk drawer");
                Save(s);

                // After saving, the app is back on the dashboard's case-log tab with one entry and
                // two placeholders.
                var tab = s.ScreenAs<CaseLogViewModel>();
                Assert.IsType<DashboardViewModel>(s.Host.Presenter.Top);
                Assert.Equal(new[] { "Credit reporting agencies", "Tap here to add a case log", "Tap here to add a case log" }, Titles(tab, 1));
                var first = Saved(s).Single();
                Assert.False(string.IsNullOrEmpty(first.Id));
                // The subtitle joins the categories after the first with ", ": the path credit
                // reporting agencies / Credit bureau A / Phone call gives "Credit bureau A, Phone
                // call".
                Assert.Equal("Credit bureau A, Phone call", first.Subtitle);
                Assert.Equal(new DateTime(2024, 3, 5), first.Actions[0].ActionTakenDate.Value.Date);
                Assert.Equal("In the desk drawer", first.Actions[1].Notes.Value);

                s.Do("run AddCaseLogCommand");
                s.Do("tap 1 3");
                s.Do("run AddNewCellCommand");
                s.Do("rowset 0 1 Input Wrote to my employer");
                Save(s);
                var second = Saved(s).Last();
                Assert.NotEqual(first.Id, second.Id);
                Assert.Equal(new[] { "Wrote to my employer" }, second.CustomActions.Select(a => a.Value));

                // The newest entry is at row 0, so the first entry is now row 1. Reopening it
                // shows its saved tick, date and phone map.
                s.Do("tap 1 1");
                actions = s.ScreenAs<CaseLogActionsViewModel>();
                var fraudAlert = (ActionTableRow<CaseLogAction>)Row(actions, 0, 0);
                Assert.True(fraudAlert.Checked);
                Assert.Equal(new DateTime(2024, 3, 5), fraudAlert.Date.Value.Date);
                Assert.Equal("800-555-0131", actions.PhoneNumberMap["Credit bureau A"]);
                s.Do("answer 2");
                s.Do("rowset 0 1 Input CONF-2");
                Save(s);

                var saved = Saved(s);
                // Saving the reopened entry replaces it by Id instead of adding one. It moves to
                // the end of the file, the newest place: second, then first.
                Assert.Equal(new[] { second.Id, first.Id }, saved.Select(e => e.Id));
                // The new confirmation number is saved while the date from the first save is kept.
                Assert.Equal("CONF-2", saved[1].Actions[0].Data[0].Value);
                Assert.Equal(new DateTime(2024, 3, 5), saved[1].Actions[0].ActionTakenDate.Value.Date);
                Assert.Equal(new[] { "Credit reporting agencies", "Other steps I took", "Tap here to add a case log" }, Titles(s.ScreenAs<CaseLogViewModel>(), 1));
            }
        }

        [Fact]
        public void CommonContacts_ListsTheCategorysContactsWithParentListsExpanded_AndCallsAfterConfirming()
        {
            using (var s = new AppSession(tutorialDone: true))
            {
                s.Do("tab 4");
                s.Do("run AddCaseLogCommand");
                s.Do("tap 1 1");
                s.Do("rowset 0 0 Checked true");
                s.Do("tap 2 0");
                var contacts = s.ScreenAs<CommonContactsViewModel>();
                // The contacts screen has one section headed by the category's list name. The
                // list's own contacts come first, then those of the credit-reporting list, each
                // written as "parent - child".
                Assert.Equal("Banks and card companies", ((TableHeaderFooterSection)contacts.TableSource.Sections.Single()).Header);
                Assert.Equal(new[]
                {
                    "Bank fraud line", "Card issuer fraud line", "Credit reporting agencies - Credit bureau A",
                    "Credit reporting agencies - Credit bureau B", "Credit reporting agencies - Credit bureau C",
                }, Titles(contacts, 0));

                s.Do("tap 0 3");
                // The first call prompt is answered with 1 and nothing is dialled. The second is
                // answered with 2 and dials the bureau's number.
                s.Do("answer 1");
                Assert.Empty(s.Host.PhoneCallTask.Dialled);
                s.Do("tap 0 3");
                Assert.Equal("Call Credit reporting agencies - Credit bureau B at 800-555-0132?", s.Host.Alerts.Current.Title);
                s.Do("answer 2");
                Assert.Equal(new[] { "800-555-0132" }, s.Host.PhoneCallTask.Dialled);
            }
        }

        [Fact]
        public async Task SearchRule_CaseInsensitiveTitleMatch_LeafCategoriesNotEntered_IndexPathLeadsToTheCategory()
        {
            using (var s = new AppSession(tutorialDone: true))
            {
                var repository = Mvx.Resolve<ICaseLogRepository>();
                Func<string, Task<IEnumerable<SearchResultCategory>>> search = text => repository.Search(text, CancellationToken.None);

                // The match ignores case: "BUREAU" finds all three bureaus.
                Assert.Equal(new[] { "Credit bureau A", "Credit bureau B", "Credit bureau C" }, (await search("BUREAU")).Select(r => r.Category.Title));
                // IndexString joins the indexes from the top list down. "0,1,0" is the first top
                // category, its second bureau and that bureau's first child.
                Assert.Equal(new[] { "0,0,0", "0,1,0", "0,2,0" }, (await search("phone call")).Select(r => r.IndexString));
                Assert.Equal(new[] { "Another bank or card company" }, (await search("another")).Select(r => r.Category.Title));
                Assert.Empty(await search("company name"));
                Assert.Empty(await search("zzz"));

                var top = (await repository.GetNewCaseLog()).ToList();
                Assert.Equal("Bank account", top[1].Categories[0].Title);
                // The second top category's first child gives "1,0", so index strings follow the
                // order of GetNewCaseLog's list.
                Assert.Equal("1,0", (await search("bank account")).Single().IndexString);
            }
        }

        [Fact]
        public void FlattenRule_ListsTakenActionsWithDatesDataNotesAndTakenFollowUps_ThenOtherNotesAndCustomActions()
        {
            // One taken action with a date, a data item, notes and two follow-ups. Only the first
            // follow-up is taken, and the untaken one has a date that must not appear.
            var taken = new CaseLogAction
            {
                Id = "a", Title = "Called", ActionTaken = true, ActionTakenDate = new DateTime(2024, 3, 5, 12, 0, 0, DateTimeKind.Utc),
                Data = { new CaseLogActionData { Title = "Name", Value = "Jane" } },
                Actions =
                {
                    new CaseLogAction { Id = "a.1", Title = "Got a letter", ActionTaken = true },
                    new CaseLogAction { Id = "a.2", Title = "Not done", ActionTaken = false, ActionTakenDate = DateTime.Now },
                },
            };
            taken.Notes.Value = "Was kind";
            var entry = new UserCaseLogEntry
            {
                Title = "Banks", Subtitle = "Bank account",
                Actions = { taken, new CaseLogAction { Id = "b", Title = "Skipped", ActionTakenDate = DateTime.Now } },
                CustomActions = { new CaseLogActionData { Value = "Wrote a letter" }, new CaseLogActionData { Value = "" } },
            };
            entry.OtherNotes.Value = "More to do";
            // An entry with no subtitle, actions or notes still gets its title line and "Actions
            // Taken:".
            var bare = new UserCaseLogEntry { Title = "Other" };

            var text = CaseLogUtils.FlattenCaseLogs(new List<UserCaseLogEntry> { entry, bare });

            // Each entry starts with "Title - Subtitle", or the bare title when the subtitle is
            // missing. Then come taken actions as "\n\t* Title (date)", their data and notes as
            // "\t\t- ", and taken follow-ups as "\t\t* " with no date when none is set. Other
            // notes and custom actions follow as "\t* ", and the entry ends with three newlines.
            Assert.Equal(
                "Banks - Bank account\nActions Taken:" +
                "\n\t* Called (" + taken.ActionTakenDate.Value.ToActionTakenDate() + ")" +
                "\n\t\t- Name: Jane\n\t\t- Notes: Was kind" +
                "\n\t\t* Got a letter" +
                "\n\t* More to do\n\t* Wrote a letter\n\n\n" +
                "Other\nActions Taken:\n\n\n",
                text);
        }

        [Fact]
        public void SaveRule_SameIdReplacesAndMovesToNewest_SubtitleFromTheLastCategories_EmptyCustomActionsDropped()
        {
            using (var s = new AppSession(tutorialDone: true))
            {
                // Subtitles are cleared so the saves must rebuild them from the categories. The "
                // " custom action checks that a blank value is dropped.
                var deep = Entry("deep", "Deep", "Top", "Middle", "Leaf");
                deep.Subtitle = null;
                deep.CustomActions.Add(new CaseLogActionData { Id = "c1", Value = "Kept" });
                deep.CustomActions.Add(new CaseLogActionData { Id = "c2", Value = "  " });
                var shallow = Entry("shallow", "Shallow", "Top", "Only");
                shallow.Subtitle = null;
                var single = Entry("single", "Single", "Top");
                single.Subtitle = null;
                WriteEntries(s, deep, shallow, single);
                s.Do("tab 4");

                // The tab lists single, shallow, deep, so row 2 is the oldest entry. Each save
                // moves it to the end: deep goes last, then shallow, then single. After three
                // saves the file is back in its first order.
                s.Do("tap 1 2");
                Save(s);
                s.Do("tap 1 2");
                Save(s);
                s.Do("tap 1 2");
                Save(s);

                var saved = Saved(s);
                Assert.Equal(new[] { "deep", "shallow", "single" }, saved.Select(e => e.Id));
                // The rebuilt subtitles join the categories after the first. A single category
                // gives no subtitle at all.
                Assert.Equal(new[] { "Middle, Leaf", "Only", null }, saved.Select(e => e.Subtitle));
                Assert.Equal(new[] { "Kept" }, saved[0].CustomActions.Select(a => a.Value));
            }
        }

        /// <summary>Save, then wait for the save's background write and the refresh it sends.</summary>
        private static void Save(AppSession s)
        {
            var saved = 0;
            // The subscription is made before the command runs so that a message sent during the
            // command is counted. Disposing the token at the end of the using ends it.
            using (Mvx.Resolve<IMvxMessenger>().Subscribe<CaseLogSavedMessage>(_ => Interlocked.Increment(ref saved)))
            {
                s.Do("run SaveCommand");
                Until(s, () => Volatile.Read(ref saved) > 0);
                // "show" runs only after the message arrives, so the refresh the save sends is in
                // place before callers read the screen or the file.
                s.Do("show");
            }
        }

        /// <summary>Work the app leaves to the thread pool is not waited for by the host; poll for its result.</summary>
        private static void Until(AppSession s, Func<bool> done)
        {
            // Polls up to 100 times, 50 ms apart, about five seconds. Each pass runs an empty
            // action through the host between checks.
            for (var i = 0; i < 100 && !done(); i++)
            {
                Thread.Sleep(50);
                s.Host.Run(() => { });
            }
            // If the condition still fails after the last pass, the test fails here instead of
            // reading a half-finished result.
            Assert.True(done());
        }

        private static UserCaseLogEntry Entry(string id, string title, params string[] categories)
        {
            // Each category gets an Id equal to its title. The single action is taken and dated 2
            // January 2024, so every seeded entry has something to flatten.
            var entry = new UserCaseLogEntry { Id = id, Title = title, Subtitle = title + " subtitle" };
            entry.Categories.AddRange(categories.Select(c => new UserCaseLogCategory { Id = c, Title = c }));
            entry.Actions.Add(new CaseLogAction { Id = id + ".act", Title = title + " action", ActionTaken = true, ActionTakenDate = new DateTime(2024, 1, 2) });
            return entry;
        }

        private static void WriteEntries(AppSession s, params UserCaseLogEntry[] oldestFirst)
        {
            // The array is written as given, oldest first, which is the order in which the app
            // keeps the file and appends new saves.
            File.WriteAllText(Path.Combine(s.DataFolder, "caselog"), JsonConvert.SerializeObject(oldestFirst));
        }

        private static List<UserCaseLogEntry> Saved(AppSession s)
        {
            return JsonConvert.DeserializeObject<List<UserCaseLogEntry>>(File.ReadAllText(Path.Combine(s.DataFolder, "caselog")));
        }

        private static ITableRow Row(BaseTableViewModel screen, int section, int row)
        {
            return screen.TableSource.Sections.ElementAt(section).Rows.ElementAt(row);
        }

        private static string[] Titles(BaseTableViewModel screen, int section)
        {
            // Each row's model text comes through ScreenReflection, so placeholder rows and data
            // rows both give the text a person sees.
            return screen.TableSource.Sections.ElementAt(section).Rows.Select(r => ScreenReflection.Text(ScreenReflection.RowModel(r))).ToArray();
        }

        private static string[] SearchTitles(AddCaseLogViewModel screen)
        {
            // Expects exactly one results section and reads the title of each result's category,
            // not its path.
            return screen.SearchResults.Sections.Single().Rows.Select(r => ((ITableModelRow<SearchResultCategory>)r).Model.Category.Title).ToArray();
        }
    }
}
