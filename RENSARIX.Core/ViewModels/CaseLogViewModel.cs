/*
 * Builds the case log screen as a table and opens the screens that add, edit or export case logs.
 * LoadTableData rebuilds the table in a fixed order: an instruction section, a recent activity
 * section of exactly three rows, and an export button section. The recent entries come from the
 * "caselog" file, so part of the table is filled in after the file read finishes. Before the add
 * or edit screen is shown, the view model subscribes to CaseLogSavedMessage. The first saved
 * message reloads the table and ends that subscription. Selecting a row either exports, opens the
 * add screen for a placeholder, or opens the actions screen for an existing entry.
 */
using System;
using MvvmCross.Core.ViewModels;
using RENSARIX.Repository;
using System.Threading.Tasks;
using System.Collections.Generic;
using Eltalia.MvvmCross.Tables;
using System.Diagnostics;
using System.Linq;
using Eltalia.MvvmCross.Plugins.Presentation;
using RENSARIX.Core.Presenters;
using RENSARIX.Common.Models;
using RENSARIX.Common;
using Eltalia.MvvmCross.Plugins.Alerts;
using Eltalia.MvvmCross.Plugins.Share;
using System.Text;
using Eltalia.MvvmCross.Plugins.Localization;
using System.Linq.Expressions;
using MvvmCross.Platform;
using MvvmCross.Plugins.Messenger;
using MvvmCross.Plugins.File;
using MvvmCross.Platform.Platform;

namespace RENSARIX.Core.ViewModels
{
    public class CaseLogViewModel : BaseTableViewModel
    {
        /// <summary>
        /// Turns the JSON text of the "caselog" file into the list of recent entries.
        /// </summary>
        readonly IMvxJsonConverter JsonConverter;
        readonly ICaseLogRepository CaseLogRepository;
        readonly IResourcesRepository ResourcesRepository;
        /// <summary>
        /// The synchronous store only checks whether the "caselog" file exists; the async store
        /// reads it.
        /// </summary>
        readonly IMvxFileStore FileStore;
        readonly IMvxFileStoreAsync FileStoreAsync;
        readonly IMvxShareTask ShareTask;

        /// <summary>
        /// At most one saved-message subscription is kept; it is cleared once its first message has
        /// been handled.
        /// </summary>
        protected MvxSubscriptionToken _caseLogSavedToken;
        /// <summary>
        /// Replaced on every table load, first with an empty list and then, once the file is read,
        /// with the entries in reversed file order; export reads this list.
        /// </summary>
        List<UserCaseLogEntry> _recentActivity;

        private string _caseLogInstructionText;
        public string CaseLogInstructionText
        {
            get
            {
                // The getter turns null into an empty string, so bindings and table rows never get
                // null text.
                return _caseLogInstructionText ?? (_caseLogInstructionText = string.Empty);
            }

            set
            {
                _caseLogInstructionText = value;
                RaisePropertyChanged(()=> CaseLogInstructionText);
            }
        }

        private string _recentActivityText;
        public string RecentActivityText
        {
            get
            {
                return _recentActivityText ?? (_recentActivityText = string.Empty);
            }

            set
            {
                _recentActivityText = value;
                RaisePropertyChanged(() => RecentActivityText);
            }
        }

        private string _exportText;
        public string ExportText
        {
            get
            {
                return _exportText ?? (_exportText = string.Empty);
            }

            set
            {
                _exportText = value;
                RaisePropertyChanged(() => ExportText);
            }
        }

        MvxCommand _addCaseLogCommand;

        public MvxCommand AddCaseLogCommand
        {
            get
            {
                return _addCaseLogCommand ?? (_addCaseLogCommand = new MvxCommand(HandleAddCaseLogCommand));
            }
        }

        public CaseLogViewModel(
            ICaseLogRepository caseLogRepository,
            IResourcesRepository resourceRepository,
            IMvxShareTask shareTask,
            IMvxFileStore fileStore,
            IMvxFileStoreAsync fileStoreAsync,
            IMvxJsonConverter jsonConverter)
        {
            FileStoreAsync = fileStoreAsync;
            FileStore = fileStore;
            ShareTask = shareTask;
            JsonConverter = jsonConverter;
            ResourcesRepository = resourceRepository;
            CaseLogRepository = caseLogRepository;

            // These texts become row models and headers in LoadTableData, so they must be set
            // before the table loads.
            CaseLogInstructionText = Localization.GetString(StringKey.CaseLog_InstructionText);
            RecentActivityText = Localization.GetString(StringKey.CaseLog_RecentActivityText);
            ExportText = Localization.GetString(StringKey.CaseLog_ExportText);
            ViewTitle = Localization.GetString(StringKey.CaseLog_ViewTitle);
        }

        private void HandleAddCaseLogCommand()
        {
            // Subscribing before the modal screen is shown means a save made there reloads this
            // table.
            SubscribeToCaseLogSaved();

            // show the case log modules
            var presentationArgs = new PresentationArgs(PresentationContext.ModalNav);
            ShowViewModel<AddCaseLogViewModel>(null, presentationArgs.ToBundle());
        }

        private void SubscribeToCaseLogSaved()
        {
            var msgHub = Mvx.Resolve<IMvxMessenger>();
            // Removing the old token first stops repeated taps from stacking several reload
            // handlers.
            if (_caseLogSavedToken != null)
            {
                msgHub.Unsubscribe<CaseLogSavedMessage>(_caseLogSavedToken);
            }
            // The handler runs on the main thread because reloading changes TableSource.
            _caseLogSavedToken = msgHub.SubscribeOnMainThread<CaseLogSavedMessage>((msg) =>
            {
                HandleCaseLogDataSavedMessage(msg);
            }, "DATAUPDATED");
        }

        /// <summary>
        /// With no entries loaded, this shows an alert with a single OK button; otherwise it shares
        /// the entries as flattened text.
        /// </summary>
        private void HandleExportCaseLogCommand()
        {
            // check for recent activity
            if (_recentActivity == null || _recentActivity.Count == 0)
            {
                // show alert
                var msg = new AlertMessage(this)
                {
                    Style = AlertViewStyle.Dialog,
                    Title = Localization.GetString(StringKey.Oops),
                    Body = Localization.GetString(StringKey.CaseLog_NoCasesBody),
                };

                msg.AddButtons(new AlertButton(Localization.GetString(StringKey.OK))); 

                this.ShowAlert(msg);
                return;
            }

            // create case log export file
            var caseLogString = CaseLogUtils.FlattenCaseLogs(_recentActivity);
            // Until the file read that started the last load has finished, _recentActivity is
            // still empty and the alert branch runs instead.
            ShareTask.ShareShort(caseLogString);
        }

        private void HandleCaseLogDataSavedMessage(CaseLogSavedMessage msg)
        {
            // The subscription is one-shot: after one reload it is dropped, and the next add or
            // edit subscribes again.
            LoadTableData();

            if (_caseLogSavedToken != null)
            {
                var msgHub = Mvx.Resolve<IMvxMessenger>();
                msgHub.Unsubscribe<CaseLogSavedMessage>(_caseLogSavedToken);
                _caseLogSavedToken = null;
            }
        }

        protected override void LoadTableData()
        {
            // Clearing first lets a reload after a save rebuild the whole table instead of adding
            // to it.
            TableSource.Clear();

            // add top cells
            var instructionText = new TableModelRow<string>()
            {
                Selectable = false,
                TypeIdentifier = TableRowType.TextRow,
                Model = CaseLogInstructionText,
            };

            var textSection = new TableSection(new ITableRow[] { instructionText });
            TableSource.Add(textSection);

            // create recent activity cells
            TableHeaderFooterSection entriesSection = new TableHeaderFooterSection()
            {
                Header = RecentActivityText
            };

            // This reset keeps export from seeing stale entries while the file is being read.
            _recentActivity = new List<UserCaseLogEntry>();

            if (FileStore.Exists("caselog"))
            {
                string content = null;
                // The continuation runs on the caller's synchronization context, so the entries
                // section and export button are added after this method has returned; only the
                // instruction section is there at once.
                FileStoreAsync.TryReadTextFileAsync("caselog").ContinueWith(task =>
                {
                    // content stays null when the read gives no result, and the empty check below
                    // then skips parsing.
                    content = task.Result?.Result;
                    if (!String.IsNullOrEmpty(content))
                    {
                        _recentActivity = JsonConverter.DeserializeObject<List<UserCaseLogEntry>>(content);
                        // Reverse changes the list in place, so the list that export uses is in
                        // the same reversed order as the rows.
                        _recentActivity.Reverse();
                        var entries = _recentActivity.Select(l =>
                            new TableModelRow<UserCaseLogEntry>()
                            {
                                TypeIdentifier = TableRowType.CaseLogRow,
                                Model = l
                            }).Take(3);
                        entriesSection.AddRange(entries);
                    }

                    // Placeholders fill the section up to three rows; with one real entry, two
                    // placeholders are added.
                    while (entriesSection.Rows.Count() < 3)
                    {
                        entriesSection.Add(
                            new TableModelRow<UserCaseLogEntry>()
                            {
                                TypeIdentifier = TableRowType.PlaceholderCategoryRow,
                                Model = new UserCaseLogEntry
                                {
                                    Title = Localization.GetString(StringKey.AddCaseLogTapHereTitle),
                                    Id = null
                                },
                            });
                    }
                    TableSource.Add(entriesSection);

                    // create export button cell
                    AddExportButton();
                }, TaskScheduler.FromCurrentSynchronizationContext());
            }
            else
            {
                // When there is no file, the section holds three placeholders and is added at
                // once, in the same order as in the async branch.
                while (entriesSection.Rows.Count() < 3)
                {
                    entriesSection.Add(
                        new TableModelRow<UserCaseLogEntry>()
                        {
                            TypeIdentifier = TableRowType.PlaceholderCategoryRow,
                            Model = new UserCaseLogEntry
                            {
                                Title = Localization.GetString(StringKey.AddCaseLogTapHereTitle),
                                Id = null
                            },
                        });
                }
                TableSource.Add(entriesSection);

                // create export button cell
                AddExportButton();
            }
        }

        private void AddExportButton()
        {
            var exportButtonRow = new TableModelRow<ExportButton>()
            {
                TypeIdentifier = TableRowType.ExportButtonRow,
                Model = new ExportButton
                {
                    Title = ExportText,
                }
            };

            // The button goes in its own section, placed after the recent activity section.
            var section = new TableSection(new ITableRow[] { exportButtonRow });
            TableSource.Add(section);
        }

        protected override void HandleItemSelectedCommand(ITableRow tableRow)
        {
            if (tableRow.TypeIdentifier == TableRowType.ExportButtonRow)
            {
                HandleExportCaseLogCommand();
            }
            else
            {
                // Rows other than the export button are read as case-log rows, including
                // placeholders.
                var caseLog = (tableRow as TableModelRow<UserCaseLogEntry>).Model;

                if (caseLog.Id == null)
                {
                    HandleAddCaseLogCommand();
                }
                else
                {
                    var presentationArgs = new PresentationArgs(PresentationContext.ModalNav);
                    // The selected entry goes to the actions screen through the init model, which
                    // is carried in the bundle.
                    var initModel = new CaseLogCategoryInitModel(null, caseLog, null, null, false);
                    // Subscribing here means that saving from the actions screen also reloads this
                    // table.
                    SubscribeToCaseLogSaved();

                    ShowViewModel<CaseLogActionsViewModel>(initModel.ToBundle(), presentationArgs.ToBundle());
                }
            }
        }
    }
}
