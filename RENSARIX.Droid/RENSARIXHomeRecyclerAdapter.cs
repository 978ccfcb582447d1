/*
 * Maps home-screen rows to layouts by row type. Terms rows are wrapped as NSString<string> items.
 * Sections of type TableHeaderFooterSection report two extra views for their header and footer.
 */
using System.Linq;
using RENSARIX.Core;
using MvvmCross.Binding.Droid.BindingContext;
using Eltalia.MvvmCross.Tables;
using Eltalia.MvvmCross.Tables.Droid;

namespace RENSARIX.Droid
{
    public class RENSARIXHomeRecyclerAdapter : RecyclerAdapter
    {
        public RENSARIXHomeRecyclerAdapter(IMvxAndroidBindingContext bindingContext) : base(bindingContext)
        {
        }

        public override int GetTableItemViewType(ITableSection section, int innerPosition)
        {
            var row = section.Rows.ElementAt(innerPosition);
            if (row.TypeIdentifier == TableRowType.HomeAvatarRow)
            {
                return Resource.Layout.HomeAvatarRowView;
            }
            else if (row.TypeIdentifier == TableRowType.HomeTermsRow)
            {
                return Resource.Layout.HomeTermsRowView;
            }
            else if (row.TypeIdentifier == TableRowType.HomeTableViewRow)
            {
                return Resource.Layout.ActivitySectionRowView;
            }
            else
            {
                // Any row type not listed above, resource rows included, falls back to
                // HomeResourceRowView.
                return Resource.Layout.HomeResourceRowView;
            }
        }
        
        public override object GetTableSectionItem(ITableSection section, int innerPosition)
        {
            var row = section.Rows.ElementAt(innerPosition);
            if(row.TypeIdentifier == TableRowType.HomeTermsRow)
            {
                // Terms rows must implement ITableModelRow<string>. Only their string model
                // reaches the terms layout.
                return new NSString<string>((row as ITableModelRow<string>).Model);
            }
            else
            {
                return section.Rows.ElementAt(innerPosition);
            }
        }
        
        /// <summary>
        /// The two extra views are counted whether or not header or footer text is set. For
        /// example, a TableHeaderFooterSection with 3 rows reports 5 views, and any other section
        /// reports 3.
        /// </summary>
        public override int GetTableSectionViews(int position)
        {
            var section = ItemsSource.ElementAt(position);
            if (section is TableHeaderFooterSection)
            {
                return section.Rows.Count() + 2;
            }

            return section.Rows.Count();
        }
    }
}
