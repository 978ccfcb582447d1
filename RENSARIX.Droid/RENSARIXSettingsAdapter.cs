/*
 * Maps settings rows to layouts by TypeIdentifier: avatar, switch, title, export and share. The
 * export and share rows share the regular button layout, so they differ only in the row data bound
 * to it.
 */
using System.Linq;
using RENSARIX.Core;
using RENSARIX.Core.ViewModels;
using MvvmCross.Binding.Droid.BindingContext;
using Eltalia.MvvmCross.Tables;
using Eltalia.MvvmCross.Tables.Droid;

namespace RENSARIX.Droid
{
	public class RENSARIXSettingsAdapter : RecyclerAdapter
	{
		public RENSARIXSettingsAdapter(IMvxAndroidBindingContext bindingContext) : base(bindingContext)
		{
		}



		#region RecyclerView overrides

		public override int GetTableItemViewType(ITableSection section, int innerPosition)
		{
			var tableRow = section.Rows.ElementAt(innerPosition);

            if (tableRow.TypeIdentifier == TableRowType.AvatarRow)
            {
                return Resource.Layout.UserControlRow;
            }
            if (tableRow.TypeIdentifier == TableRowType.SwitchRow)
			{
				return Resource.Layout.SwitchButtonRow;
			}
			if (tableRow.TypeIdentifier == TableRowType.TitleRow)
            {
				return Resource.Layout.TableHeaderRow;
			}
			if (tableRow.TypeIdentifier == TableRowType.ExportButtonRow)
			{
				return Resource.Layout.RegularButtonRow;
			}
			if (tableRow.TypeIdentifier == TableRowType.ShareButtonRow)
			{
				return Resource.Layout.RegularButtonRow;
			}
			// Unlisted row types get view type 0.
			return 0;
		}

		public override object GetTableSectionItem(ITableSection section, int innerPosition)
		{
            // Items are the rows at that position; there are no header or footer slots.
            return section.Rows.ElementAt(innerPosition);
		}
        #endregion
	}
}
