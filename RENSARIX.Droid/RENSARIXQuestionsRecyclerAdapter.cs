/*
 * Lays out question screens whose sections may carry header and footer strings. For a
 * TableHeaderFooterSection, every non-empty header or footer adds one view beyond the rows, and
 * positions are shifted by that count to choose between header text, footer text and a row. Other
 * sections show contact links or multiple-choice rows. GetTableSectionViews and
 * GetSectionTotalViews give the view count that the layout choice compares against, so both must
 * keep the same header and footer rule.
 */
using System;
using System.Linq;
using Android.Views;
using Android.Widget;
using RENSARIX.Core;
using MvvmCross.Binding.Droid.BindingContext;
using Eltalia.MvvmCross.Tables;
using Eltalia.MvvmCross.Tables.Droid;

namespace RENSARIX.Droid
{
    public class RENSARIXQuestionsRecyclerAdapter : RecyclerAdapter
    {
        public RENSARIXQuestionsRecyclerAdapter(IMvxAndroidBindingContext bindingContext) : base(bindingContext)
        {
        }

        public override int GetTableItemViewType(ITableSection section, int innerPosition)
        {
            var questionSection = section as TableHeaderFooterSection;
            if(questionSection != null)
            {
                // Counts the non-empty header and footer strings; the shift is 0, 1 or 2.
                var sectionRowOffset = 0;
                if(!string.IsNullOrEmpty(questionSection.Header))
                {
                    sectionRowOffset++;
                }
                if(!string.IsNullOrEmpty(questionSection.Footer))
                {
                    sectionRowOffset++;
                }
                
                var adjustedInnerPosition = innerPosition + sectionRowOffset;
                if(adjustedInnerPosition == 0 && !string.IsNullOrEmpty(questionSection.Header))
                {
                    return Resource.Layout.HeaderTextView;
                }
                else if(adjustedInnerPosition >= GetSectionTotalViews(section) - 1 && !string.IsNullOrEmpty(questionSection.Footer))
                {
                    return Resource.Layout.FooterTextView;
                }
                else
                {
                    return Resource.Layout.ResourceRowView;
                }
            }

            //questions multiple choice 
            var row = section.Rows.ElementAt(innerPosition);
            if (row.TypeIdentifier == TableRowType.ContactLinkRow)
            {
                return Resource.Layout.ContactLinksRowView;
            }
            else
            {
                return Resource.Layout.QuestionsMultipleChoiceView;
            }
        }

        public override object GetTableSectionItem(ITableSection section, int innerPosition)
        {
            var questionSection = section as TableHeaderFooterSection;
            if (questionSection != null)
            {
                // The shift is worked out exactly as in GetTableItemViewType, so the item returned
                // matches the layout chosen for it.
                var sectionRowOffset = 0;
                if(!string.IsNullOrEmpty(questionSection.Header))
                {
                    sectionRowOffset++;
                }
                if(!string.IsNullOrEmpty(questionSection.Footer))
                {
                    sectionRowOffset++;
                }
                
                var adjustedInnerPosition = innerPosition + sectionRowOffset;
                //section header string
                if(adjustedInnerPosition == 0 && !string.IsNullOrEmpty(questionSection.Header))
                {
                    return new NSString<string>(questionSection.Header);
                }
                //last cell is the section footer, and its the same position on all device types
                else if(adjustedInnerPosition > questionSection.Rows.Count() || (adjustedInnerPosition == questionSection.Rows.Count() && string.IsNullOrEmpty(questionSection.Header)))
                {
                    return new NSString<string>(questionSection.Footer);
                }
                else 
                {

                    var position = adjustedInnerPosition;

                    // A header takes one slot, so one is removed to reach the row index. For
                    // example, with a header and footer and 2 rows, innerPosition 0 gives 2 - 1 =
                    // 1.
                    if(!string.IsNullOrEmpty(questionSection.Header))
                    {
                        position = position - 1;
                    }

                    // Positions past the end are clamped to the last row.
                    if(position >= questionSection.Rows.Count())
                    {
                        position = questionSection.Rows.Count() - 1;
                    }

                    return questionSection.Rows.ElementAt(position);
                }
            }
            else
            {
                var row = section.Rows.ElementAt(innerPosition);
                if (row.TypeIdentifier == TableRowType.TextRow)
                {
                    // This is a direct cast, so text rows in these sections must be
                    // TableModelRow<string>.
                    return new NSString<string>(((TableModelRow<string>)row).Model);
                }
                else
                {
                    return section.Rows.ElementAt(innerPosition);
                }
            }

        }

        public override int GetTableSectionViews(int position)
        {
            var section = ItemsSource.ElementAt(position);

            return GetSectionTotalViews(section);
        }

        /// <summary>
        /// Gives the row count plus one for each non-empty header or footer string; other sections
        /// give just their row count. For example, 3 rows with only a footer give 4.
        /// </summary>
        private int GetSectionTotalViews(ITableSection section)
        {
            var questionSection = section as TableHeaderFooterSection;

            if (questionSection != null)
            {
                var total = section.Rows.Count();
                if(!string.IsNullOrEmpty(questionSection.Header))
                {
                    total++;
                }
                if(!string.IsNullOrEmpty(questionSection.Footer))
                {
                    total++;
                }
                return total;
            }
            else
            {
                return section.Rows.Count();
            }
        }
    }
}
