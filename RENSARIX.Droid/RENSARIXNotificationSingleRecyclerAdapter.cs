/*
 * Tells the table recycler which layout to inflate for each row of a section. Notification detail
 * rows and button rows each get their own layout resource, and any other row type gets 0. The item
 * bound at a position is the row object itself.
 */
using System.Linq;
using Android.Views;
using BadgeView;
using RENSARIX.Core;
using Eltalia.MvvmCross.Tables;
using Eltalia.MvvmCross.Tables.Droid;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Droid.BindingContext;

namespace RENSARIX.Droid
{
    public class RENSARIXNotificationSingleRecyclerAdapter : RecyclerAdapter
    {
        public RENSARIXNotificationSingleRecyclerAdapter(IMvxAndroidBindingContext bindingContext) 
            : base(bindingContext) { }

        public override int GetTableItemViewType(ITableSection section, int innerPosition)
        {
            // ElementAt walks Rows up to innerPosition on each call. An index past the end throws
            // rather than falling through to 0.
            var row = section.Rows.ElementAt(innerPosition);

            if (row.TypeIdentifier == TableRowType.NotificationDetailsRow) return Resource.Layout.table_item_notificationdetails;
            else if (row.TypeIdentifier == TableRowType.ButtonRow) return Resource.Layout.table_item_button;
            else return 0;
        }

        /// <summary>
        /// The row itself is returned as the item, so each row layout binds straight to the row.
        /// </summary>
        public override object GetTableSectionItem(ITableSection section, int innerPosition)
        {
            return section.Rows.ElementAt(innerPosition);
        }
    }
}
