/*
 * String constants naming two table item types: new cell and text.
 */
namespace RENSARIX.Core
{
	public static class TableItemType
	{
		public static readonly string NewCell = "NewCell";
		public static readonly string Text = "Text";
	}
}
