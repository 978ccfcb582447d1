/*
 * Chooses the layouts for the contact-us rows by row type. Text rows are wrapped as
 * NSString<string> items, and every other row is handed back unchanged.
 */
using System.Linq;
using RENSARIX.Core;
using MvvmCross.Binding.Droid.BindingContext;
using Eltalia.MvvmCross.Tables.Droid;

namespace RENSARIX.Droid
{
    public class RENSARIXContactUsRecyclerAdapter : RecyclerAdapter
    {

        public RENSARIXContactUsRecyclerAdapter(IMvxAndroidBindingContext bindingContext) : base(bindingContext)
        {
        }

        public override int GetTableItemViewType(Eltalia.MvvmCross.Tables.ITableSection section, int innerPosition)
        {
            var row = section.Rows.ElementAt(innerPosition);
            if(row.TypeIdentifier == TableRowType.TextRow)
            {
                return Resource.Layout.ContactTextRowView;
            }
            else if(row.TypeIdentifier == TableRowType.ContactLinkRow)
            {
                return Resource.Layout.ContactLinksRowView;
            }
            // Any row type other than text or contact link gets 0 here instead of a layout
            // resource.
            return 0;
        }

        public override object GetTableSectionItem(Eltalia.MvvmCross.Tables.ITableSection section, int innerPosition)
        {
            var row = section.Rows.ElementAt(innerPosition);
            if (row.TypeIdentifier == TableRowType.TextRow)
            {
                // Text rows must implement ITableModelRow<string>. Their string model is wrapped
                // so the text row layout can bind to it.
                return new NSString<string>((row as Eltalia.MvvmCross.Tables.ITableModelRow<string>).Model);
            }
            else
            {
                return section.Rows.ElementAt(innerPosition);
            }
        }
    }
}
