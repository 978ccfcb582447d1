/*
 * Builds and edits the action list of one user case log entry as a single table section, then
 * saves the entry into a JSON list in the file store. InitFromBundle must run first: it supplies
 * the category and the entry, which LoadTableData reads without a null check. LoadTableData fills
 * the entry's actions from its category and turns them into rows. Checking an action expands
 * nested sub-action, data and notes rows below it, and unchecking collapses them; in custom-action
 * mode the user adds free-text rows instead. Row commands write edits straight back into the
 * models, and saving merges the entry into the stored list, closes the view and publishes a saved
 * message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RENSARIX.Common.Models;
using RENSARIX.Repository;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using MvvmCross.Platform.Platform;
using MvvmCross.Plugins.File;
using MvvmCross.Plugins.Messenger;
using MvvmCross.Plugins.PhoneCall;
using MvvmCross.Plugins.WebBrowser;
using Eltalia.MvvmCross.Plugins.Alerts;
using Eltalia.MvvmCross.Plugins.Localization;
using Eltalia.MvvmCross.Tables;

namespace RENSARIX.Core.ViewModels
{
	public class CaseLogActionsViewModel : BaseTableViewModel
	{
		#region Commands

		MvxCommand _addNewCellCommand;
		public MvxCommand AddNewCellCommand
		{
			get
			{
				return _addNewCellCommand ??
					(_addNewCellCommand = new MvxCommand(HandleAddNewCellCommand));
			}
		}

		bool _isSaveButtonEnabled;
		public bool IsSaveButtonEnabled
		{
			get
			{
				return _isSaveButtonEnabled;
			}
			set
			{
				_isSaveButtonEnabled = value;
				RaisePropertyChanged(() => IsSaveButtonEnabled);
			}
		}

		MvxCommand _closeCommand;
		public MvxCommand CloseCommand
		{
			get
			{
				return _closeCommand ??
					(_closeCommand = new MvxCommand(CloseContext));
			}
		}

		MvxCommand _saveCommand;
		public MvxCommand SaveCommand
		{
			get
			{
				return _saveCommand ??
					(_saveCommand = new MvxCommand(HandleSaveCommand));
			}
		}	

		MvxCommand<ActionTableRow<CaseLogAction>> _dateChangedCommand;
		public MvxCommand<ActionTableRow<CaseLogAction>> DateChangedCommand
		{
			get
			{
				return _dateChangedCommand ??
					(_dateChangedCommand = new MvxCommand<ActionTableRow<CaseLogAction>>(HandleDateChangedCommand));
			}
		}

		MvxCommand<ActionTableRow<CaseLogAction>> _checkedChangedCommand;
		public MvxCommand<ActionTableRow<CaseLogAction>> CheckedChangedCommand
		{
			get
			{
				return _checkedChangedCommand ??
					(_checkedChangedCommand = new MvxCommand<ActionTableRow<CaseLogAction>>(HandleCheckChangedCommand));
			}
		}

		MvxCommand<InputTableRow<CaseLogActionData>> _inputValueChangedCommand;
		public MvxCommand<InputTableRow<CaseLogActionData>> InputValueChangedCommand
		{
			get
			{
				return _inputValueChangedCommand ??
					(_inputValueChangedCommand = new MvxCommand<InputTableRow<CaseLogActionData>>(HandleInputValueChangedCommand));
			}
		}

		string _phoneNumber;
		public string PhoneNumber
		{
			get { return _phoneNumber; }
			set
			{
				_phoneNumber = value;
				RaisePropertyChanged(() => PhoneNumber);
			}
		}

		public string _phoneNumberDisplayName;
		public string PhoneNumberDisplayName
		{
			get { return _phoneNumberDisplayName; }
			set
			{
				_phoneNumberDisplayName = value;
				RaisePropertyChanged(() => PhoneNumberDisplayName);
			}
		}

		string _rensarixPhoneNumber;

		string _rensarixPhoneNumberDisplayString
		{
			get { return "RENSARIX"; }
		}
		/// <summary>
		/// Rebuilt on every read. The contact number is added first under its fixed display string;
		/// the case's own name and number are set next through the indexer, so if the case's
		/// display name equals that fixed string, the case number replaces the contact number
		/// instead of throwing on a duplicate key.
		/// </summary>
		public Dictionary<string, string> PhoneNumberMap
		{
			get 
			{
				Dictionary<string, string> map = new Dictionary<string, string>();

				if (!string.IsNullOrEmpty(_rensarixPhoneNumber) &&
					!string.IsNullOrEmpty(_rensarixPhoneNumberDisplayString))
				{
					map.Add(_rensarixPhoneNumberDisplayString, _rensarixPhoneNumber);
				}

				if (!string.IsNullOrEmpty(PhoneNumberDisplayName) && !string.IsNullOrEmpty(PhoneNumber))
				{
					map[PhoneNumberDisplayName] = PhoneNumber;
				}

				return map; 
			}
		}

		bool _showPhoneIcon;
		public bool ShowPhoneIcon
		{
			get
			{
				return _showPhoneIcon;
			}
			set
			{
				_showPhoneIcon = value;
				RaisePropertyChanged(() => ShowPhoneIcon);
			}
		}

		#endregion Commands

		protected override void InitFromBundle (IMvxBundle parameters)
		{ 
			base.InitFromBundle(parameters);

			if (parameters != null)
			{
				var initModel = BaseInitModel.FromBundle<CaseLogCategoryInitModel>(parameters);

				if (initModel != null)
				{
					_category = initModel.Category;
					_userCaseLog = initModel.LogEntry;
					_parentCategoryPhoneNumber = initModel.ParentCategoryPhoneNumber;
					_parentCategoryPhoneNumberDisplayName = initModel.ParentCategoryPhoneNumberDisplayName;
					_isNotesAllowed = initModel.IsNotesAllowed;

					// An entry that already holds standard or custom actions can be saved again
					// without any new edit.
					if (_userCaseLog.CustomActions.Count > 0 || _userCaseLog.Actions.Count > 0)
					{
						IsSaveButtonEnabled = true;
					}
				}
			}
		}

		protected override async void LoadTableData()
		{
			ViewTitle = _userCaseLog.Subtitle ?? _category?.Title;
			ShowPhoneIcon = true;
			// The number is chosen in this order: the category's link, then the parent category's
			// number, then the number stored on the entry.
			PhoneNumber = _category?.LinkUrl ?? _parentCategoryPhoneNumber ?? _userCaseLog?.PhoneNumber;
			PhoneNumberDisplayName = _parentCategoryPhoneNumberDisplayName ?? _userCaseLog?.PhoneNumberDisplayName;

			// Category actions are copied into the entry only while the entry has none, so an
			// entry that was saved before keeps its own actions. When the category has an actions
			// id but no loaded actions, they are fetched from the repository and cleaned first.
			if (_category != null && _userCaseLog.Actions.Count == 0)
			{
				//if is this a category with action ids and actions not populated...
				if (!string.IsNullOrEmpty(_category.ActionsId) && _category.Actions.Count == 0)
				{
					_category.Actions.AddRange((await CaseLogRepository.GetCaseLogActions(_category.ActionsId))
						.Select(x => x.CloneClean())
						.ToList<CaseLogAction>());
				}

				_userCaseLog.Actions.AddRange(_category.Actions);
			}

			var actionsSection = new TableHeaderFooterSection
			{
				Header = Localization.GetString(StringKey.AddCaseLog_ActionTaken)
			};

			// Standard mode is used when the category isn't a custom-action category and the entry
			// has no custom actions. Otherwise the section holds free-text rows and gets an
			// add-new-cell footer.
			if ((_category == null || !_category.IsCustomActionsCategory) &&
				_userCaseLog.CustomActions.Count == 0)
			{
				foreach (var action in _userCaseLog.Actions)
				{
					var row = new ActionTableRow<CaseLogAction>(
						CheckedChangedCommand,
						DateChangedCommand)
					{
						Id = action.Id,
						TypeIdentifier = TableRowType.ActionRow,
						Selectable = true,
						Model = action,
						Checked = action.ActionTaken,
						Date = action.ActionTakenDate ?? DateTime.Now
					};

					actionsSection.Add(row);

					// Rows that are already checked are expanded at once. At this point the row is
					// the last in the section, so its sub rows go straight after it.
					if (row.Checked)
					{
						PopulateOrRemoveSubrows(actionsSection, row);
					}
				}

				// The notes row is shown when notes are allowed, and also whenever notes text
				// already exists, so saved text stays visible.
				if (_isNotesAllowed || !string.IsNullOrEmpty (_userCaseLog.OtherNotes?.Value))
				{
					var notesRow = new InputTableRow<CaseLogActionData>(InputValueChangedCommand)
					{
						Id = _userCaseLog.OtherNotes.Id,
						TypeIdentifier = TableRowType.ActionInputDataRow,
						Model = _userCaseLog.OtherNotes,
						Input = _userCaseLog.OtherNotes.Value
					};

					actionsSection.Add(notesRow);
				}
			}
			else
			{
				// A blank custom row is seeded so that custom mode never opens with an empty
				// section.
				if (_userCaseLog.CustomActions.Count == 0)
				{
					_userCaseLog.CustomActions.Add(new CaseLogActionData
					{
						Id = Guid.NewGuid().ToString(),
						IsCustom = true
					});
				}

				foreach (var customAction in _userCaseLog.CustomActions)
				{
					var customActionRow = new InputTableRow<CaseLogActionData>(InputValueChangedCommand)
					{
						Id = customAction.Id,
						TypeIdentifier = TableRowType.CustomActionInputDataRow,
						Model = customAction,
						Input = customAction.Value,
						Placeholder = Localization.GetString(StringKey.AddCaseLog_CustomAction_Placeholder)
					};

					actionsSection.Add(customActionRow);
				}

				actionsSection.Footer = Localization.GetString(StringKey.AddCaseLog_AddNewCell);
				actionsSection.FooterTypeIdentifier = TableItemType.NewCell;
			}

			TableSource.Add(actionsSection);
		}

		void HandleDateChangedCommand(ActionTableRow<CaseLogAction> actionRow)
		{
			actionRow.Model.ActionTakenDate = actionRow.Date;
		}

		void HandleCheckChangedCommand(ActionTableRow<CaseLogAction> actionRow)
		{
			var action = actionRow.Model;

			// The guard skips the call when the model already matches the row, so a repeated
			// notification doesn't expand or collapse the rows twice.
			if( action.ActionTaken != actionRow.Checked)
			{
				action.ActionTaken = actionRow.Checked;
				TableSource.BeginTableUpdates(TableItemAnimation.Fade);
				// LoadTableData adds only this one section, so the first section is always the
				// actions section. Removing it and adding it again between the update calls is how
				// the changed rows reach the table, with a fade.
				var actionsSection = TableSource.Sections.First();
				PopulateOrRemoveSubrows(actionsSection, actionRow);
				TableSource.Remove(actionsSection);
				TableSource.Add(actionsSection);
				TableSource.EndTableUpdates();
			}
		}

		/// <summary>
		/// Nesting is recorded only in row Ids: a row belongs to an action when its Id starts with
		/// the action's Id and isn't equal to it. For example, with an action Id of 3, the rows 3.1
		/// and 3.1.2 both count as its sub rows, at any depth.
		/// </summary>
		void PopulateOrRemoveSubrows(ITableSection actionsSection, ActionTableRow<CaseLogAction> actionRow)
		{
			var action = actionRow.Model;

			// If the row isn't found, IndexOf returns -1 and inserts start at index 0.
			int subRowIndex = actionsSection.Rows.ToList().IndexOf(actionRow) + 1;

			// The Where runs over a ToList snapshot, so removing rows from the section in the
			// collapse loop below doesn't change the sequence being walked.
			var subRows = actionsSection.Rows.ToList()
				.Where(x => x.Id != action.Id && x.Id.StartsWith(action.Id));

			// The rows expand only when the action is checked and has no sub rows yet. Any other
			// case removes whatever sub rows exist.
			if (subRows.Count() == 0 && action.ActionTaken)
			{
				IsSaveButtonEnabled = true;

				if (!string.IsNullOrEmpty(action.TargetUrl))
				{
					// The URL travels in the button Identifier; HandleGoToUrl reads it from there
					// when the visit button is pressed.
					var goToUrlAlert = new AlertMessage(this, HandleGoToUrl)
					{
						Body = string.Format(Localization.GetString(StringKey.OpenThisSiteAsrkPertTitle), action.TargetUrl),
						Style = AlertViewStyle.Dialog
					};

					goToUrlAlert.AddButton(new AlertButton(Localization.GetString(StringKey.VisitThisSiteButtonTitle), AlertButtonStyle.Default)
					{
						Identifier = action.TargetUrl
					});

					goToUrlAlert.AddButton(new AlertButton(Localization.GetString(StringKey.AlertNevermindButtonTitle), AlertButtonStyle.Cancel));

					this.ShowAlert(goToUrlAlert);
				}

				// Rows are inserted in this order: each sub-action, followed by its data and notes
				// rows when it is checked, then the action's own data rows, then its notes row.
				// Each level of nesting adds one to the indentation.
				foreach (var subAction in action.Actions)
				{
					var subActionRow = new ActionTableRow<CaseLogAction>(
						CheckedChangedCommand,
						DateChangedCommand)
					{
						Id = subAction.Id,
						TypeIdentifier = TableRowType.ActionRow,
						Selectable = true,
						Model = subAction,
						IndentationLevel = actionRow.IndentationLevel + 1,
						Checked = subAction.ActionTaken,
						Date = subAction.ActionTakenDate ?? DateTime.Now
					};

					actionsSection.Insert(subRowIndex++, subActionRow);

					if (subActionRow.Checked)
					{
						foreach (var subActionData in subAction.Data)
						{
							var dataRow = new InputTableRow<CaseLogActionData>(InputValueChangedCommand)
							{
								Id = subActionData.Id,
								TypeIdentifier = TableRowType.ActionInputDataRow,
								Model = subActionData,
								Input = subActionData.Value,
								IndentationLevel = subActionRow.IndentationLevel + 1
							};

							actionsSection.Insert(subRowIndex++, dataRow);
						}

						var subActionNotesRow = new InputTableRow<CaseLogActionData>(InputValueChangedCommand)
						{
							Id = subAction.Notes.Id,
							TypeIdentifier = TableRowType.ActionInputDataRow,
							Model = subAction.Notes,
							Input = subAction.Notes.Value,
							IndentationLevel = subActionRow.IndentationLevel + 1
						};

						actionsSection.Insert(subRowIndex++, subActionNotesRow);

					}
				}

				foreach (var actionData in action.Data)
				{
					var actionInputRow = new InputTableRow<CaseLogActionData>(InputValueChangedCommand)
					{
						Id = actionData.Id,
						TypeIdentifier = TableRowType.ActionInputDataRow,
						Model = actionData,
						Input = actionData.Value,
						IndentationLevel = actionRow.IndentationLevel + 1
					};

					actionsSection.Insert(subRowIndex++, actionInputRow);
				}

				var actionNotesRow = new InputTableRow<CaseLogActionData>(InputValueChangedCommand)
				{
					Id = action.Notes.Id,
					TypeIdentifier = TableRowType.ActionInputDataRow,
					Model = action.Notes,
					Input = action.Notes.Value,
					IndentationLevel = actionRow.IndentationLevel + 1
				};

				actionsSection.Insert(subRowIndex++, actionNotesRow);
			}
			else
			{
				// Collapsing discards state as well as rows. Nested actions are marked not taken
				// and input values are cleared, so unchecking a parent loses the data entered
				// beneath it, at every depth.
				foreach(var subRow in subRows)
				{
					if (subRow is ActionTableRow<CaseLogAction>)
					{
						(subRow as ActionTableRow<CaseLogAction>).Model.ActionTaken = false;//force all rows below to unchecked
					}
					else if (subRow is InputTableRow<CaseLogActionData>)
					{
						(subRow as InputTableRow<CaseLogActionData>).Model.Value = null;
					}

					actionsSection.Remove(subRow);
				}
			}
		}

		void HandleGoToUrl(AlertButton button)
		{
			// The buttons are told apart by their localized titles, so the cancel button does
			// nothing.
			if (button.Title == Localization.GetString(StringKey.VisitThisSiteButtonTitle))
			{
				WebBrowserTask.ShowWebPage(button.Identifier);
			}
		}

		void HandleInputValueChangedCommand(InputTableRow<CaseLogActionData> dataRow)
		{
			dataRow.Model.Value = dataRow.Input;

			// Any non-empty input enables saving, and clearing an input never disables it again.
			if (!string.IsNullOrEmpty(dataRow.Input))
			{
				IsSaveButtonEnabled = true;	
			}
		}
			

		void HandleAddNewCellCommand()
		{
			// The new custom row is appended at the very end of the section.
			// HandleItemSelectedCommand instead inserts it before the last row.
			var actionsSection = TableSource.Sections.First();

			var newData = new CaseLogActionData
			{
				Id = Guid.NewGuid().ToString(),
				IsCustom = true
			};

			_userCaseLog.CustomActions.Add(newData);

			var customActionRow = new InputTableRow<CaseLogActionData>(InputValueChangedCommand)
			{
				Id = newData.Id,
				TypeIdentifier = TableRowType.CustomActionInputDataRow,
				Model = newData,
				Input = newData.Value,
				Placeholder = Localization.GetString(StringKey.AddCaseLog_CustomAction_Placeholder)
			};

			actionsSection.Add(customActionRow);
		}
			

		void HandleSaveCommand()
		{
			// IsBusy blocks a second save while one is in progress. It is cleared by SaveEntry, by
			// the faulted continuation, or by the catch.
			if(!IsBusy)
			{
				IsBusy = true;

				// A missing subtitle is built from the last two categories. For example,
				// categories [A, B] give "B", and [A, B, C] give "B, C"; with fewer than two
				// categories it stays empty.
				if (string.IsNullOrEmpty(_userCaseLog.Subtitle) && _userCaseLog.Categories.Count > 1)
				{
					var lastCategory = _userCaseLog.Categories.Last();
					if(_userCaseLog.Categories.Count == 2)
					{
						_userCaseLog.Subtitle = lastCategory.Title;
					}
					else
					{
						var secondToLastCategory = _userCaseLog.Categories[_userCaseLog.Categories.Count - 2];
						_userCaseLog.Subtitle = secondToLastCategory.Title + ", " + lastCategory.Title;
					}
				}

				// Custom actions that are null, empty or whitespace-only are dropped, including
				// blank rows seeded by LoadTableData.
				_userCaseLog.CustomActions.RemoveAll(x => x.Value == null || x.Value.Trim() == string.Empty);
				_userCaseLog.PhoneNumber = PhoneNumber;
				_userCaseLog.PhoneNumberDisplayName = PhoneNumberDisplayName;

				try
				{
					List<UserCaseLogEntry> logs = new List<UserCaseLogEntry>();

					// When the file exists, the stored list is read and deserialized. Any entry
					// with the same Id is removed, and this entry is appended, so it moves to the
					// end of the list instead of appearing twice.
					if (FileStore.Exists("caselog"))
					{
						string content = null;

						FileStoreAsync.TryReadTextFileAsync("caselog")
							.ContinueWith(task =>
							{
								content = task.Result?.Result;

								if (!string.IsNullOrEmpty(content))
								{
									logs = JsonConverter.DeserializeObject<List<UserCaseLogEntry>>(content);
								}

                                if (logs.Any (x => x.Id == _userCaseLog.Id))
                                {
                                    logs.Remove (logs.First(x => x.Id == _userCaseLog.Id));
                                }
								logs.Add(_userCaseLog);
								SaveEntry(logs);
							}).ContinueWith(failed => IsBusy = false, TaskContinuationOptions.OnlyOnFaulted);
					}
					else
					{
						logs.Add(_userCaseLog);
						SaveEntry(logs);
					}
				}
				catch(Exception)
				{
					IsBusy = false;
				}
			}
		}

		[Obsolete("Handle this from the view")]
		void HandlePhoneCallCommand()
		{
			PhoneCallTask.MakePhoneCall(string.Empty, _category.LinkUrl ?? _parentCategoryPhoneNumber ?? _userCaseLog.PhoneNumber);
		}

		/// <summary>
		/// The whole list is serialized and written over the file. IsBusy is cleared whatever the
		/// outcome; the view closes and the saved message is published only after the write
		/// completes successfully.
		/// </summary>
		void SaveEntry(List<UserCaseLogEntry> logs)
		{
			string serializedLogs = JsonConverter.SerializeObject(logs);

			FileStoreAsync.WriteFileAsync("caselog", serializedLogs)
				.ContinueWith(writeTask =>
				{
					IsBusy = false;
					if (writeTask.Status == TaskStatus.RanToCompletion)
					{
						CloseContext();
                        Mvx.Resolve<IMvxMessenger>().Publish (new CaseLogSavedMessage (this));
					}
				});
		}




		protected override void HandleItemSelectedCommand(ITableRow tableRow)
		{
			// A tapped button row is taken as the add row when its title matches the localized
			// add-new-cell text.
			if(tableRow is ButtonRow && (tableRow as ButtonRow).Title == Localization.GetString(StringKey.AddCaseLog_AddNewCell))
			{
				var actionsSection = TableSource.Sections.First();

				var newData = new CaseLogActionData
				{
					Id = Guid.NewGuid().ToString(),
					IsCustom = true
				};

				_userCaseLog.CustomActions.Add(newData);

				var customActionRow = new InputTableRow<CaseLogActionData>(InputValueChangedCommand)
				{
					Id = newData.Id,
					TypeIdentifier = TableRowType.CustomActionInputDataRow,
					Model = newData,
					Input = newData.Value,
					Placeholder = Localization.GetString(StringKey.AddCaseLog_CustomAction_Placeholder)
				};

				// The new row goes in front of the section's current last row, and the section is
				// then removed and added back so the table shows it.
				actionsSection.Insert(actionsSection.Rows.Count() - 1, customActionRow);

				TableSource.Remove(actionsSection);
				TableSource.Add(actionsSection);
			}
		}

        // Constructor
        public CaseLogActionsViewModel(
			IMvxPhoneCallTask phoneCallTask, 
			ICaseLogRepository caseLogRepository, 
			IMvxFileStore fileStore, 
			IMvxFileStoreAsync fileStoreAsync,
			IMvxJsonConverter jsonConverter,
			IMvxWebBrowserTask webBrowserTask,
			IContactsRepository contactsRepository)
		{
			PhoneCallTask = phoneCallTask;
			JsonConverter = jsonConverter;
			FileStore = fileStore;
			FileStoreAsync = fileStoreAsync;
			CaseLogRepository = caseLogRepository;
			WebBrowserTask = webBrowserTask;

			// The contact lookup finishes asynchronously. Until it completes, PhoneNumberMap has
			// no contact entry, and a null result leaves it out for good.
			contactsRepository.GetRensarixContact()
				.ContinueWith(c => 
				{
					if (c.Result != null)
					{
						_rensarixPhoneNumber = c.Result.LinkUrl;
					}
				});
		}

		private readonly IMvxFileStore FileStore;
		private readonly IMvxFileStoreAsync FileStoreAsync;
		private readonly IMvxJsonConverter JsonConverter;
		private readonly ICaseLogRepository CaseLogRepository;
		private readonly IMvxWebBrowserTask WebBrowserTask;

		/// <summary>
		/// _category is set from the bundle and can be null; LoadTableData then works from the
		/// entry alone.
		/// </summary>
		private CaseLogCategory _category;
		/// <summary>
		/// The entry being edited. Row models point into its action lists, so row edits change it
		/// directly before it is saved.
		/// </summary>
		private UserCaseLogEntry _userCaseLog;
		private string _parentCategoryPhoneNumber;
		private string _parentCategoryPhoneNumberDisplayName;
		private readonly IMvxPhoneCallTask PhoneCallTask;
		private bool _isNotesAllowed;
	}
}
