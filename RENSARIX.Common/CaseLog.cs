using System;
using System.Collections.Generic;
using System.Linq;

namespace RENSARIX.Common.Models
{
	/// <summary>Entry of the caseLog.json asset. No member of it is read anywhere.</summary>
	public class CaseLogEntry
	{
	}

	/// <summary>
	/// A node of the case log category tree (caseLogCategories.json, caseLogSubcategories.json and
	/// the contact list files).
	/// </summary>
	public class CaseLogCategory
	{
		public string Id { get; set; }

		public string Title { get; set; }

		public string Description { get; set; }

		/// <summary>Phone number of the category, if it has one.</summary>
		public string LinkUrl { get; set; }

		/// <summary>Id of the action list in caseLogActions.json.</summary>
		public string ActionsId { get; set; }

		/// <summary>Name of the contacts file whose categories become sub-categories of this one.</summary>
		public string ContactsListId { get; set; }

		public string SubcategoriesListId { get; set; }

		public string ContactsActionsListId { get; set; }

		/// <summary>Names of the common contacts files offered on this category.</summary>
		public List<string> ContactsListIds { get; set; } = new List<string>();

		public List<CaseLogCategory> Categories { get; set; } = new List<CaseLogCategory>();

		public List<CaseLogAction> Actions { get; set; } = new List<CaseLogAction>();

		public CaseLogAction PreConditionAction { get; set; }

		public bool IsCustomActionsCategory { get; set; }

		public bool IsPlaceholder { get; set; }

		public bool IsNotesAllowed { get; set; }

		public bool IsLeafSearchCategory { get; set; }
	}

	/// <summary>
	/// An action the user can tick, with follow-up actions, data fields and a notes field. Row ids
	/// of the follow-ups, data and notes start with the action's id, so the action's rows can be
	/// found by prefix.
	/// </summary>
	public class CaseLogAction
	{
		const string NotesIdSuffix = "_notes";
		const string DefaultNotesTitle = "Notes";

		CaseLogActionData _notes;

		public string Id { get; set; }

		public string Title { get; set; }

		public string TargetUrl { get; set; }

		public bool ActionTaken { get; set; }

		public DateTime? ActionTakenDate { get; set; }

		public List<CaseLogAction> Actions { get; set; } = new List<CaseLogAction>();

		public List<CaseLogActionData> Data { get; set; } = new List<CaseLogActionData>();

		/// <summary>
		/// Free-text notes of the action. Never null: when the data has none, a notes field with
		/// id "&lt;Id&gt;_notes" and title "Notes" is supplied.
		/// </summary>
		public CaseLogActionData Notes
		{
			get
			{
				if (_notes == null)
				{
					_notes = new CaseLogActionData();
				}
				if (string.IsNullOrEmpty(_notes.Id) && !string.IsNullOrEmpty(Id))
				{
					_notes.Id = Id + NotesIdSuffix;
				}
				if (_notes.Title == null)
				{
					_notes.Title = DefaultNotesTitle;
				}

				return _notes;
			}
			set
			{
				_notes = value;
			}
		}

		/// <summary>
		/// Deep copy of this action as a fresh template: not taken, no date, every data and notes
		/// value cleared, follow-up actions cleaned the same way. Ids and titles are kept.
		/// </summary>
		public CaseLogAction CloneClean()
		{
			return new CaseLogAction
			{
				Id = Id,
				Title = Title,
				TargetUrl = TargetUrl,
				ActionTaken = false,
				ActionTakenDate = null,
				Actions = (Actions ?? new List<CaseLogAction>())
					.Where(a => a != null)
					.Select(a => a.CloneClean())
					.ToList(),
				Data = (Data ?? new List<CaseLogActionData>())
					.Where(d => d != null)
					.Select(CloneDataClean)
					.ToList(),
				Notes = CloneDataClean(Notes)
			};
		}

		static CaseLogActionData CloneDataClean(CaseLogActionData data)
		{
			return new CaseLogActionData
			{
				Id = data.Id,
				Title = data.Title,
				IsCustom = data.IsCustom,
				Value = null
			};
		}
	}

	/// <summary>A text field of the case log (action data, notes, custom actions).</summary>
	public class CaseLogActionData
	{
		public string Id { get; set; }

		public string Title { get; set; }

		public string Value { get; set; }

		public bool IsCustom { get; set; }
	}

	/// <summary>A named list of actions in caseLogActions.json.</summary>
	public class CaseLogActions
	{
		public string Id { get; set; }

		public List<CaseLogAction> Actions { get; set; } = new List<CaseLogAction>();
	}

	/// <summary>A case log entry saved by the user (file "caselog").</summary>
	public class UserCaseLogEntry
	{
		const string DefaultOtherNotesTitle = "Other notes";

		/// <summary>
		/// Unique id, generated for every new entry. Null marks a placeholder row; saving replaces
		/// the stored entry with the same id.
		/// </summary>
		public string Id { get; set; } = Guid.NewGuid().ToString();

		public string Title { get; set; }

		public string Subtitle { get; set; }

		public string PhoneNumber { get; set; }

		public string PhoneNumberDisplayName { get; set; }

		/// <summary>The category path chosen, from the top.</summary>
		public List<UserCaseLogCategory> Categories { get; set; } = new List<UserCaseLogCategory>();

		public List<CaseLogAction> Actions { get; set; } = new List<CaseLogAction>();

		public List<CaseLogActionData> CustomActions { get; set; } = new List<CaseLogActionData>();

		public CaseLogActionData OtherNotes { get; set; } = new CaseLogActionData
		{
			Id = Guid.NewGuid().ToString(),
			Title = DefaultOtherNotesTitle
		};
	}

	public class UserCaseLogCategory
	{
		public string Id { get; set; }

		public string Title { get; set; }
	}

	/// <summary>
	/// A category found by search, with its position in the tree as comma-separated indexes
	/// (e.g. "2,0,3").
	/// </summary>
	public class SearchResultCategory
	{
		public CaseLogCategory Category { get; set; }

		public string IndexString { get; set; }
	}

	public class ExportButton
	{
		public string Title { get; set; }
	}
}
