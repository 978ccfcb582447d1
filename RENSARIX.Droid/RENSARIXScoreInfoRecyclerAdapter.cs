/*
 * Adapter for the score info list, with one view per row and no header slots. ScoreInfoHeaderRow
 * rows use the static header layout and ScoreInfoRow rows use the score row layout. The items are
 * the rows themselves.
 */
using MvvmCross.Binding.Droid.BindingContext;
using Eltalia.MvvmCross.Tables;
using Eltalia.MvvmCross.Tables.Droid;
using System.Linq;
using RENSARIX.Core;

namespace RENSARIX.Droid
{
    public class RENSARIXScoreInfoRecyclerAdapter : RecyclerAdapter
    {
        public RENSARIXScoreInfoRecyclerAdapter(IMvxAndroidBindingContext bindingContext) : base(bindingContext)
        {
        }
            
        #region RecyclerView overrides

        public override int GetTableItemViewType(ITableSection section, int innerPosition)
        {
            var row = section.Rows.ElementAt(innerPosition);
            if (row.TypeIdentifier == TableRowType.ScoreInfoHeaderRow)
            {
                return Resource.Layout.StaticTableHeaderRow;
            }

            if (row.TypeIdentifier == TableRowType.ScoreInfoRow)
            {
                return Resource.Layout.ScoreInfoRow;
            }

            // Any other row type gets view type 0.
            return 0;
        }

        public override object GetTableSectionItem(ITableSection section, int innerPosition)
        {
            return section.Rows.ElementAt(innerPosition);
        }
        #endregion
    }
}
