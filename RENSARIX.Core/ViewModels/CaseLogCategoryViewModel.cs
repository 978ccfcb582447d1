/*
 * Shows one level of the case log category tree and lets the user go deeper. InitFromBundle must
 * run before LoadTableData, since it supplies the category, the entry path and the inherited phone
 * and notes settings. When the category has a precondition action, only that checkbox section is
 * shown at first. Checking it appends the child-category and contacts sections through
 * PreconditionMet, and unchecking removes them again. Picking a child, or naming a custom one
 * through the placeholder dialog, goes through DrillDown, which extends the path, passes the
 * inherited settings on and opens the next category or actions screen.
 */
using System.Collections.Generic;
using System.Linq;
using MvvmCross.Core.ViewModels;
using Eltalia.MvvmCross.Plugins.Alerts;
using Eltalia.MvvmCross.Plugins.Localization;
using Eltalia.MvvmCross.Plugins.Presentation;
using Eltalia.MvvmCross.Tables;
using MvvmCross.Plugins.PhoneCall;
using RENSARIX.Repository;
using RENSARIX.Common.Models;
using RENSARIX.Core.Presenters;

namespace RENSARIX.Core.ViewModels
{
    public class CaseLogCategoryViewModel : BaseTableViewModel
    {
        /// <summary>
        /// Model of the single contacts row; HandleItemSelectedCommand recognizes that row by
        /// comparing against this text.
        /// </summary>
        private const string CONTACTS = "Common Contacts";
        private CaseLogCategory _category;
        private UserCaseLogEntry _userCaseLog;
        private string _parentCategoryPhoneNumber;
        private string _parentCategoryPhoneNumberDisplayName;
        private bool _isNotesAllowed;
        private readonly IMvxPhoneCallTask PhoneCallTask;
        private string _phoneNumber;
        public string _phoneNumberDisplayName;

        /// <summary>
        /// Filled asynchronously by the constructor from the contacts repository; stays null until
        /// that lookup completes, or for good when it returns no contact.
        /// </summary>
        private string _rensarixPhoneNumber;

        public string PhoneNumber
        {
            get { return _phoneNumber; }
            set
            {
                _phoneNumber = value;
                RaisePropertyChanged(() => PhoneNumber);
            }
        }

        public string PhoneNumberDisplayName
        {
            get { return _phoneNumberDisplayName; }
            set
            {
                _phoneNumberDisplayName = value;
                RaisePropertyChanged(() => PhoneNumberDisplayName);
            }
        }

        private string _rensarixPhoneNumberDisplayString => "RENSARIX";

        /// <summary>
        /// Rebuilt on every read. The fetched number goes under the fixed label first, then the
        /// category's number under its display name; each pair appears only when both its parts are
        /// non-empty.
        /// </summary>
        public Dictionary<string, string> PhoneNumberMap
        {
          get
          {
            var phoneNumberMap = new Dictionary<string, string>();
            if (!string.IsNullOrEmpty(_rensarixPhoneNumber) && !string.IsNullOrEmpty(_rensarixPhoneNumberDisplayString))
              phoneNumberMap.Add(_rensarixPhoneNumberDisplayString, this._rensarixPhoneNumber);

            // The indexer lets the category pair replace the fixed entry when its display name
            // equals that label, where Add would throw.
            if (!string.IsNullOrEmpty(this.PhoneNumberDisplayName) && !string.IsNullOrEmpty(this.PhoneNumber))
              phoneNumberMap[this.PhoneNumberDisplayName] = this.PhoneNumber;

            return phoneNumberMap;
          }
        }

        private bool _showPhoneIcon = true;

        public bool ShowPhoneIcon
        {
            get{return _showPhoneIcon;}
            set
            {
                _showPhoneIcon = value;
                RaisePropertyChanged(() => ShowPhoneIcon);
            }
        }

        public CaseLogCategoryViewModel(IMvxPhoneCallTask phoneCallTask, IContactsRepository contactsRepository)
            : base()
        {
            PhoneCallTask = phoneCallTask;
            // The continuation runs whenever the lookup finishes, possibly after the view has read
            // PhoneNumberMap; no property change is raised, so earlier readers do not see the
            // fixed entry.
            contactsRepository.GetRensarixContact().ContinueWith((c) => {
              if (c.Result != null)
              {
                this._rensarixPhoneNumber = c.Result.LinkUrl;
              }
            });
        }

        protected override void InitFromBundle(IMvxBundle parameters)
        {
            base.InitFromBundle(parameters);

            if (parameters != null)
            {
              // If parameters is null or decodes to null, the fields stay unset and LoadTableData
              // then adds nothing.
              var initModel = BaseInitModel.FromBundle<CaseLogCategoryInitModel>(parameters);
              if (initModel != null)
              {
                _category = initModel.Category;
                _userCaseLog = initModel.LogEntry;
                _parentCategoryPhoneNumber = initModel.ParentCategoryPhoneNumber;
                _parentCategoryPhoneNumberDisplayName = initModel.ParentCategoryPhoneNumberDisplayName;
                _isNotesAllowed = initModel.IsNotesAllowed;
              }
            }
        }

        protected override void LoadTableData()
        {
            if (_category != null)
            {
                ViewTitle = _category.Title;
                // The category's own LinkUrl wins; otherwise the number inherited from the nearest
                // ancestor that had one is shown.
                PhoneNumber = _category.LinkUrl ?? _parentCategoryPhoneNumber;
                // The label comes from the inherited display name and falls back to the one stored
                // on the log entry.
                PhoneNumberDisplayName =  _parentCategoryPhoneNumberDisplayName ?? this._userCaseLog?.PhoneNumberDisplayName;

              // With a precondition, only its checkbox section is added here; the remaining
              // sections appear once the check handler runs.
              if (_category.PreConditionAction != null)
              {
                var preconditionSection = new TableHeaderFooterSection
                {
                  Header = _category.Description,
                };

                // Toggling this row calls CheckedChangedCommand, which keeps the section count in
                // step with the checkbox.
                var preconditionRow = new ActionTableRow<CaseLogAction>(CheckedChangedCommand, null)
                {
                  TypeIdentifier = TableRowType.ActionRow,
                  Selectable = true,
                  Model = _category.PreConditionAction,
                  Checked = _category.PreConditionAction.ActionTaken,
                };
                preconditionSection.Add(preconditionRow);
                TableSource.Add(preconditionSection);
              }
              else
                this.PreconditionMet();
            }
            
        }

        private void HandleCheckChangedCommand(ActionTableRow<CaseLogAction> actionRow)
        {
            var action = actionRow.Model;
            // The check state is written back onto the shared action model before the sections are
            // adjusted.
            action.ActionTaken = actionRow.Checked;

            // Section 0 is the precondition. Checking adds the rest only if nothing follows it
            // yet, so repeated checks do not duplicate sections. Unchecking trims back to that one
            // section, for example from three (precondition, categories, contacts) to one.
            if (action.ActionTaken && (TableSource.Sections.Count()) <= 1)
                PreconditionMet();
            else if (!action.ActionTaken && TableSource.Sections.Count() > 1)
            {
                while (TableSource.Sections.Count() > 1)
                {
                    TableSource.RemoveAt(TableSource.Sections.Count() - 1);
                }
            }
        }

      private void PreconditionMet()
      {
        // Each section is added only when it has content, so PreconditionMet adds zero, one or two
        // sections.
        if (this._category.Categories.Count > 0)
        {
          var categoriesSection = new TableHeaderFooterSection
          {
            Header = _category.Description,
          };
          foreach (var caseLogCategory in _category.Categories)
          {
            // Placeholder children get their own row type; selecting one opens the input dialog
            // instead of drilling down.
            var row = new TableModelRow<CaseLogCategory>
            {
              TypeIdentifier = caseLogCategory.IsPlaceholder ? TableRowType.PlaceholderCategoryRow : TableRowType.CategoryRow,
              Selectable = true,
              Model = caseLogCategory,
            };
            categoriesSection.Add(row);
          }

          TableSource.Add(categoriesSection);
        }

        // The whole list of contact list ids is represented by one selectable row.
        if (this._category.ContactsListIds.Count > 0)
        {
          var contactListsSection = new TableHeaderFooterSection()
          {
            Header = Localization.GetString(StringKey.CaseLogCategoryViewCommonContactsHeader),
          };
          var commonContactsRow = new TableModelRow<string>
          {
            TypeIdentifier = TableRowType.TitleRow,
            Selectable = true,
            Model = CONTACTS,
          };
          contactListsSection.Add(commonContactsRow);

          TableSource.Add(contactListsSection);
        }
      }

      protected override void HandleItemSelectedCommand(ITableRow tableRow)
        {
            if (tableRow is ITableModelRow<CaseLogCategory>)
            {
                var model = (tableRow as ITableModelRow<CaseLogCategory>).Model;
                if (model != null)
                {
                    // The alert delivers the typed name to OtherCategoryInputCommand; selecting
                    // the placeholder itself never drills down.
                    if (model.IsPlaceholder)
                    {
                        var alert = new AlertMessage(this, null, OtherCategoryInputCommand)
                        {
                            Style = AlertViewStyle.InputDialog,
                            Title = Localization.GetString(StringKey.AddCaseLog_OtherCategoryDialog_Title),
                            Body = Localization.GetString(StringKey.AddCaseLog_OtherCategoryDialog_Body),
                        };
                        alert.AddButtons(
                            new AlertButton(Localization.GetString(StringKey.Cancel), AlertButtonStyle.Cancel),
                            new AlertButton(Localization.GetString(StringKey.Submit), AlertButtonStyle.Default));
                        this.ShowAlert(alert);

                        return;
                    }

                    DrillDown(model);
                }
            }
            else if (tableRow is ITableModelRow<string>)
            {
                var model = (tableRow as ITableModelRow<string>).Model;
                // String rows other than the contacts marker are ignored.
                if (model != null && model == CONTACTS)
                {
                    var commonContactsInitModel = new CommonContactsInitModel(_category.ContactsListIds);
                    var commonContactsPresentationArgs = new PresentationArgs(PresentationContext.ModalNav);
                    this.ShowViewModel<CommonContactsViewModel>(
                      commonContactsInitModel.ToBundle(),
                      commonContactsPresentationArgs.ToBundle());
                }
            }
        }

        [System.Obsolete("Handle this from the view")]
        private void HandlePhoneCallCommand()
        {
            // Dials the same number LoadTableData shows: the category's own LinkUrl, or else the
            // inherited one.
            PhoneCallTask.MakePhoneCall(string.Empty, _category.LinkUrl ?? _parentCategoryPhoneNumber);
        }

        private void HandleOtherCategoryInputCommand(string input)
        {
            // Empty input does nothing.
            if (!string.IsNullOrEmpty(input))
            {
                // The first child is used as the template, whatever its placeholder flag.
                var placeholderModel = _category.Categories.FirstOrDefault();
                if (placeholderModel != null)
                {
                    var otherCategory = new CaseLogCategory { Title = input };
                    // Only one thing is copied, in this order: child categories, else actions,
                    // else ActionsId; the new category keeps the typed text as its title.
                    if (placeholderModel.Categories.Count > 0)
                        otherCategory.Categories.AddRange(placeholderModel.Categories);
                    else if (placeholderModel.Actions.Count > 0)
                        otherCategory.Actions.AddRange(placeholderModel.Actions);
                    else if (!string.IsNullOrEmpty(placeholderModel.ActionsId))
                        otherCategory.ActionsId = placeholderModel.ActionsId;

                    // The copied children and actions are the same objects as the template's.
                    DrillDown(otherCategory);
                }
            }
        }

        private void DrillDown(CaseLogCategory model)
        {
            var presentationArgs = new PresentationArgs(PresentationContext.ModalNav);
            // The chosen category is appended so that the bundle built below contains the full
            // path including it.
            _userCaseLog.Categories.Add(new UserCaseLogCategory { Id = model.Id, Title = model.Title });
            // A category with its own LinkUrl starts a new inherited number labelled with its
            // title; otherwise the parent's number and label pass through unchanged.
            var initObj = new CaseLogCategoryInitModel(
                model,
                _userCaseLog,
                model.LinkUrl ?? _parentCategoryPhoneNumber,
                model.LinkUrl != null ? model.Title : _parentCategoryPhoneNumberDisplayName);
            // Notes permission is sticky: once any level allows it, every deeper level does too.
            if (model.IsNotesAllowed || _isNotesAllowed)
            {
                initObj.IsNotesAllowed = true;
            }

            // Same choice as for a search hit: children open another level unless the
            // custom-actions flag is set; actions, an ActionsId or that flag open the actions
            // screen; otherwise nothing opens, but the path is still restored below.
            if (model.Categories.Count > 0 && !model.IsCustomActionsCategory)
                this.ShowViewModel<CaseLogCategoryViewModel>(initObj.ToBundle(), presentationArgs.ToBundle());
            else if (model.Actions.Count > 0 || !string.IsNullOrEmpty(model.ActionsId) || model.IsCustomActionsCategory)
            {
                // The category's actions are replaced with CloneClean copies before the bundle is
                // serialized, so the actions screen receives the copies.
                if (model.Actions.Count > 0)
                {
                    model.Actions = model.Actions.Select(x => 
                        x.CloneClean()).ToList();
                }
                    

                this.ShowViewModel<CaseLogActionsViewModel>(initObj.ToBundle(), presentationArgs.ToBundle());
            }
            // the next screen has its own copy; coming back here to pick again starts from this screen's path
            _userCaseLog.Categories.RemoveAt(_userCaseLog.Categories.Count - 1);
        }


        private MvxCommand<string> _otherCategoryInputCommand;
        public MvxCommand<string> OtherCategoryInputCommand
        {
            get { return _otherCategoryInputCommand ?? (_otherCategoryInputCommand = new MvxCommand<string>(HandleOtherCategoryInputCommand)); }
        }

        private MvxCommand<ActionTableRow<CaseLogAction>> _checkedChangedCommand;

        public MvxCommand<ActionTableRow<CaseLogAction>> CheckedChangedCommand
        {
            get { return _checkedChangedCommand ?? (_checkedChangedCommand = new MvxCommand<ActionTableRow<CaseLogAction>>(HandleCheckChangedCommand)); }
        }
    }
}
