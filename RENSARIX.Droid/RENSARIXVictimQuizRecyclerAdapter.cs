/*
 * Adapter for the victim quiz list. Each TableHeaderFooterSection reports two views more than its
 * rows, one for a header and one for a footer. The view type and the item both come from
 * innerPosition shifted by two. Plain sections get view type 0 but still return their rows as
 * items.
 */
using MvvmCross.Binding.Droid.BindingContext;
using Eltalia.MvvmCross.Tables;
using Eltalia.MvvmCross.Tables.Droid;
using System.Linq;
using RENSARIX.Core;

namespace RENSARIX.Droid
{
	public class RENSARIXVictimQuizRecyclerAdapter : RecyclerAdapter
	{
		public RENSARIXVictimQuizRecyclerAdapter(IMvxAndroidBindingContext bindingContext) : base(bindingContext)
		{
		}
		#region RecyclerView overrides

		public override int GetTableItemViewType(ITableSection section, int innerPosition)
		{
			var headerFooterSection = section as TableHeaderFooterSection;
			if (headerFooterSection != null)
			{
				// Index 0 (innerPosition -2) is the header, an index above the row count is the
				// footer, and anything else is a row. With 3 rows, innerPosition 1 gives index 3
				// and so Rows[2], while innerPosition 2 gives 4, the footer.
				var index = innerPosition + 2;
                if (index == 0)
                    return Resource.Layout.TableHeaderRow;
                else if (index > section.Rows.Count())
                    return Resource.Layout.RegularButtonRow;
                else
                    return Resource.Layout.QuizzesQuiz;
			}
			return 0;
		}

		public override object GetTableSectionItem(ITableSection section, int innerPosition)
		{
			var headerFooterSection = section as TableHeaderFooterSection;
			if (headerFooterSection != null)
			{
                var innerIndex = innerPosition + 2;
                if (innerIndex == 0)
                    return new { Title = headerFooterSection.Header };
                else if (innerIndex > section.Rows.Count())
                {
                    // A NewCell footer becomes a ButtonRow so it binds as a button. Any other
                    // footer, like the header, is an anonymous object that carries only a Title.
                    if (headerFooterSection.FooterTypeIdentifier == TableItemType.NewCell)
                    {
                        return new ButtonRow { Title = headerFooterSection.Footer };
                    }

                    return new { Title = headerFooterSection.Footer };
                }
                else
                    return headerFooterSection.Rows.ElementAt(innerIndex - 1);
            }

            return section.Rows.ElementAt(innerPosition);
		}

		public override int GetTableSectionViews(int position)
		{
			ITableSection section = ItemsSource.ElementAt(position);
			if (section is TableHeaderFooterSection)
				return section.Rows.Count() + 2;
			else
				return section.Rows.Count();
		}
		#endregion
	}
}
