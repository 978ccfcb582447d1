/*
 * Maps table sections onto a recycler list of notifications, where a section of type
 * TableHeaderFooterSection takes one extra slot for its header. A negative innerPosition marks
 * that header slot. For it, GetTableItemViewType picks the group cell layout and
 * GetTableSectionItem returns the header text wrapped in b<string>. Non-negative positions index
 * straight into the section's rows and use the plain notification cell.
 */
using System;
using System.Linq;

using Android.Widget;
using Android.Views;

using RENSARIX.Core;

using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Droid.BindingContext;

using Eltalia.MvvmCross.Tables;
using Eltalia.MvvmCross.Tables.Droid;

namespace RENSARIX.Droid.Adapters
{
	public class RENSARIXNotificationsAdapter : RecyclerAdapter
	{
		public RENSARIXNotificationsAdapter(IMvxAndroidBindingContext bindingContext) : base(bindingContext)
		{

		}

        public override int GetTableItemViewType(ITableSection section, int innerPosition)
        {
            if (innerPosition < 0)
            {
                return Resource.Layout.cell_notification_group;
            }
            return Resource.Layout.cell_notification;
        }

        public override object GetTableSectionItem(ITableSection section, int innerPosition)
        {
            TableHeaderFooterSection s = section as TableHeaderFooterSection;
            if (innerPosition < 0)
            {
                // The header item pairs with the cell_notification_group layout chosen in
                // GetTableItemViewType for the same negative position.
                return new b<string>(s.Header);
            }
            return section.Rows.ElementAt(innerPosition);
        }

        public override int GetTableSectionViews(int position)
        {
            ITableSection section = ItemsSource.ElementAt(position);
            if (section is TableHeaderFooterSection)
            {
                // One view more than the rows for the header, e.g. 3 rows give 4 views; other
                // sections give just their row count.
                return section.Rows.Count() + 1;
            }
            return section.Rows.Count();
        }
    }
}
