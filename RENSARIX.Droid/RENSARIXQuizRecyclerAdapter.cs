/*
 * Chooses layouts for quiz detail rows: header, answer, selected answer and explanation each map
 * to their own resource, and other row types return 0. Items are the rows themselves.
 * GetTableSectionViews counts a TableHeaderFooterSection as its rows plus two extra positions, and
 * any other section as just its rows.
 */
using System;
using System.Linq;
using Android.Views;
using RENSARIX.Common.Models;
using RENSARIX.Core;
using Eltalia.MvvmCross.Tables;
using Eltalia.MvvmCross.Plugins.Localization;
using Eltalia.MvvmCross.Tables.Droid;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Droid.BindingContext;

namespace RENSARIX.Droid
{
    public class RENSARIXQuizRecyclerAdapter : RecyclerAdapter
    {
        public RENSARIXQuizRecyclerAdapter(IMvxAndroidBindingContext bindingContext) 
            : base(bindingContext) { }

        /// <summary>
        /// The checks are compared in order against TypeIdentifier, so the first match decides the
        /// layout.
        /// </summary>
        public override int GetTableItemViewType(ITableSection section, int innerPosition)
        {
            var row = section.Rows.ElementAt(innerPosition);

            if (row.TypeIdentifier == TableRowType.QuizzDetailHeaderRow) return Resource.Layout.table_item_quizzdetailheader;
            else if (row.TypeIdentifier == TableRowType.QuizzDetailAnswerRow) return Resource.Layout.table_item_quizzdetailanswers;
            else if (row.TypeIdentifier == TableRowType.QuizzSelectedAnswerRow) return Resource.Layout.table_item_quizzdetailselectedanswers;
            else if (row.TypeIdentifier == TableRowType.QuizzExplanationRow) return Resource.Layout.table_item_quizzdetailexplanation;
            else return 0;
        }

        public override object GetTableSectionItem(ITableSection section, int innerPosition)
        {
            return section.Rows.ElementAt(innerPosition);
        }

        public override int GetTableSectionViews(int position)
        {
            // ElementAt walks ItemsSource up to the section's index on each call.
            var section = ItemsSource.ElementAt(position);
            if (section is TableHeaderFooterSection)
            {
                // Two extra positions are added for this section type. Example: 3 rows give 5
                // views, while a plain section with 3 rows gives 3.
                return section.Rows.Count() + 2;
            }
            else
            {
                return section.Rows.Count();
            }
        }
    }
}
