/*
 * Holds one string constant naming a centered table item style.
 */
namespace RENSARIX.Core
{
	public static class TableItemStyle
	{
		public static readonly string Centered = "Centered";
	}
}
