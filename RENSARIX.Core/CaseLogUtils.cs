/*
 * Turns a list of case log entries into one plain-text snapshot. For each entry it writes the
 * title and optional subtitle, then every action marked as taken with its date, data and notes,
 * then that action's taken follow-up actions one tab deeper, then other notes and non-empty custom
 * actions.
 */
using System.Linq;
using System.Collections.Generic;
using RENSARIX.Common.Models;

namespace RENSARIX.Core
{
	public static class CaseLogUtils
	{
		public static string FlattenCaseLogs(List<UserCaseLogEntry> recentActivity)
		{
			string snapshot = string.Empty;
			foreach (var entry in recentActivity)
			{
				snapshot += entry.Title + (entry.Subtitle != null ? (" - " + entry.Subtitle) : string.Empty);
				snapshot += "\nActions Taken:";
				// Actions not taken are left out, along with all their follow-ups.
				var actionsTaken = entry.Actions.Where(x => x.ActionTaken);
				foreach (var action in actionsTaken)
				{
					snapshot += "\n\t* " + action.Title;
					if (action.ActionTakenDate != null)
						snapshot += " (" + action.ActionTakenDate.Value.ToActionTakenDate() + ")";

					foreach (var data in action.Data)
					{
						snapshot += "\n\t\t- " + data.Title + ": " + data.Value;
					}
					if (!string.IsNullOrEmpty(action.Notes.Value))
						snapshot += "\n\t\t- " + action.Notes.Title + ": " + action.Notes.Value;

					foreach (var followupAction in action.Actions.Where(x => x.ActionTaken))
					{
						snapshot += "\n\t\t* " + followupAction.Title;
						if (followupAction.ActionTakenDate != null)
							snapshot += " (" + followupAction.ActionTakenDate.Value.ToActionTakenDate() + ")";

						foreach (var data in followupAction.Data)
						{
							snapshot += "\n\t\t\t- " + data.Title + ": " + data.Value;
						}
						if (!string.IsNullOrEmpty(followupAction.Notes.Value))
							snapshot += "\n\t\t\t- " + followupAction.Notes.Title + ": " + followupAction.Notes.Value;
					}
				}
				if (!string.IsNullOrEmpty(entry.OtherNotes?.Value))
					snapshot += "\n\t* " + entry.OtherNotes.Value;

				foreach (var customAction in entry.CustomActions)
				{
					if (!string.IsNullOrEmpty(customAction.Value))
						snapshot += "\n\t* " + customAction.Value;
				}
				// Three newlines separate entries, and an empty list gives an empty string.
				// Example: entry "A" with no subtitle, no custom actions and one taken action "B"
				// without date, data or notes gives "A\nActions Taken:\n\t* B\n\n\n".
				snapshot += "\n\n\n";
			}

			return snapshot;
		}
	}
}
