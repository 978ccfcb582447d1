/*
 * String keys assigned to a row's TypeIdentifier so the table can tell row kinds apart; each value
 * matches its field name. No two keys may share a value, or comparing identifiers could not
 * separate those row kinds.
 */
namespace RENSARIX.Core
{
	public static class TableRowType
	{
		/// <summary>
		/// These are static readonly rather than const, so other assemblies read the value at run
		/// time instead of copying it in at compile time.
		/// </summary>
		public static readonly string TitleRow = "TitleRow";
		public static readonly string SubtitleRow = "SubtitleRow";
		public static readonly string HomeTableViewRow = "HomeTableViewRow";
		public static readonly string TextRow = "TextRow";
		public static readonly string ButtonRow = "ButtonRow";
		/// <summary>
		/// Set on each contact link row built by the common contacts screen.
		/// </summary>
		public static readonly string ContactLinkRow = "ContactLinkRow";
		public static readonly string NotificationRow = "NotificationRow";
		/// <summary>
		/// Used for the single non-selectable details row of the notification screen.
		/// </summary>
		public static readonly string NotificationDetailsRow = "NotificationDetailsRow";
		public static readonly string SwitchRow = "SwitchRow";
		public static readonly string HomeTableViewImageRow = "HomeTableViewImageRow";
		public static readonly string CaseLogRow = "CaseLogRow";
		public static readonly string CategoryRow = "CategoryRow";
		public static readonly string PlaceholderCategoryRow = "PlaceholderCategoryRow";
		public static readonly string ActionRow = "ActionRow";
		public static readonly string ActionInputDataRow = "ActionInputDataRow";
		public static readonly string CustomActionInputDataRow = "CustomActionInputDataRow";
		public static readonly string ExportButtonRow = "ExportButtonRow";
		public static readonly string SearchResultRow = "SearchResultRow";
		public static readonly string ShareButtonRow = "ShareButtonRow";
		public static readonly string AvatarRow = "AvatarRow";
		public static readonly string DashboardRow = "DashboardRow";
		public static readonly string ScoreInfoRow = "ScoreInfoRow";
		public static readonly string ScoreInfoHeaderRow = "ScoreInfoHeaderRow";
		public static readonly string HomeAvatarRow = "HomeAvatarRow";
		public static readonly string HomeTermsRow = "HomeTermsRow";
		public static readonly string QuizzesProgressRow = "QuizzesProgressRow";
		public static readonly string QuizzesSegmentRow = "QuizzesSegmentRow";
		public static readonly string QuizzDetailHeaderRow = "QuizzDetailHeaderRow";
		public static readonly string QuizzDetailAnswerRow = "QuizzDetailAnswerRow";
		public static readonly string QuizzSelectedAnswerRow = "QuizzSelectedAnswerRow";
		public static readonly string QuizzExplanationRow = "QuizzExplanationRow";
		public static readonly string QuizzAvatarRow = "QuizzAvatarRow";
		public static readonly string QuizzResultRow = "QuizzResultRow";
		public static readonly string QuizzGroupRow = "QuizzGroupRow";
	}
}
