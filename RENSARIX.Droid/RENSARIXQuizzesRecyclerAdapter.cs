/*
 * Maps quiz table items to layouts. A TableHeaderFooterSection reports one view more than its
 * rows; that extra view is the section's Object at innerPosition -1, placed ahead of the rows.
 */
using MvvmCross.Binding.Droid.BindingContext;
using Eltalia.MvvmCross.Tables;
using Eltalia.MvvmCross.Tables.Droid;
using System.Linq;
using RENSARIX.Core;

namespace RENSARIX.Droid
{
    public class RENSARIXQuizzesRecyclerAdapter : RecyclerAdapter
    {
        public RENSARIXQuizzesRecyclerAdapter(IMvxAndroidBindingContext bindingContext) : base(bindingContext)
        {
        }

        #region RecyclerView overrides

        public override int GetTableItemViewType(ITableSection section, int innerPosition)
        {
            var row = GetTableSectionItem(section, innerPosition) as ITableRow;
            // innerPosition -1 is the header slot of a header-footer section and uses the progress
            // layout. Its item is the section Object, not a row.
            if (section is TableHeaderFooterSection && innerPosition + 1 == 0)
            {
                return Resource.Layout.QuizzesProgress;
            }


            if (row != null)
            {
                if (row.TypeIdentifier == TableRowType.QuizzesProgressRow)
                    return Resource.Layout.QuizzesProgress;
                return Resource.Layout.QuizzesQuiz;
            }

            // Any item that is not a row, outside that header slot, gets view type 0.
            return 0;
        }

        public override object GetTableSectionItem(ITableSection section, int innerPosition)
        {
            var headerFooterSection = section as TableHeaderFooterSection;
            if (headerFooterSection != null)
            {
                // innerPosition 0 gives innerIndex 1 and so Rows[0], and -1 gives 0, the header
                // Object. For example, 3 rows report 4 views.
                var innerIndex = innerPosition + 1;
                if (innerIndex == 0)
                    return headerFooterSection.Object;
                return headerFooterSection.Rows.ElementAt(innerIndex - 1);
            }

            return section.Rows.ElementAt(innerPosition);
        }

        public override int GetTableSectionViews(int position)
        {
            ITableSection section = ItemsSource.ElementAt(position);
            if (section is TableHeaderFooterSection)
                return section.Rows.Count() + 1;
            else
                return section.Rows.Count();
        }
        #endregion
    }
}
