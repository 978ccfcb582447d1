/*
 * Maps the case log table onto RecyclerView cells and supplies view holders that can raise
 * commands. For TableHeaderFooterSection sections, each row position is offset into the rows and
 * the trailing positions become a footer item, which is either a ButtonRow or a SeamString. Other
 * sections map positions straight to rows. GetTableItemViewType first asks GetTableSectionItem for
 * the item, then picks a layout from the item's runtime type. OnCreateViewHolder gives every
 * holder the three commands passed to the constructor; any of them may be null.
 */
using System;
using RENSARIX.Common;
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Droid.Views;
using RENSARIX.Core;
using RENSARIX.Core.ViewModels;
using MvvmCross.Platform.Droid.Views;
using Android.Provider;
using Eltalia.MvvmCross.Tables;
using Eltalia.MvvmCross.Plugins.Localization;
using MvvmCross.Platform.Core;
using MvvmCross.Core.ViewModels;
using RENSARIX.Common.Models;
using System.Linq;
using Android.Net;
using Android.Telephony;
using Android.Content;
using Android.Gms.Gcm;
using Java.IO;
using Android.Util;
using Android.Support.Design.Widget;
using Android.Support.V7.Widget;
using Android.Text;
using Android.Gms.Common;
using Android.Graphics;
using MvvmCross.Binding.Droid.Views;
using Eltalia.MvvmCross.Tables.Droid;

namespace RENSARIX.Droid
{
	public class RENSARIXCaseLogCategoriesRecyclerAdapter : RecyclerAdapter
	{
        MvxCommand<InputTableRow<CaseLogActionData>> _inputValueChangedCommand;
        MvxCommand<ActionTableRow<CaseLogAction>> _checkboxCheckedCommand;
        MvxCommand<ActionTableRow<CaseLogAction>> _dateValueClickedCommand;


        public RENSARIXCaseLogCategoriesRecyclerAdapter (IMvxAndroidBindingContext bindingContext, MvxCommand<InputTableRow<CaseLogActionData>> inputValueChangedCommand, MvxCommand<ActionTableRow<CaseLogAction>> checkChangedCommand, MvxCommand<ActionTableRow<CaseLogAction>> dateValueClickedCommand) : 
		base(bindingContext)
		{
            _inputValueChangedCommand = inputValueChangedCommand;
            _checkboxCheckedCommand = checkChangedCommand;
            _dateValueClickedCommand = dateValueClickedCommand;
		}
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // Each holder gets its own binding context, which shares the adapter's layout inflater
            // holder.
            var bindingContext = new MvxAndroidBindingContext(parent.Context, BindingContext.LayoutInflaterHolder);
            var view = this.InflateViewForHolder(parent, viewType, bindingContext);

            // Every holder gets the same commands regardless of view type; holders only wire
            // widgets their layout actually contains.
            return new CaseLogItemViewHolder(view, bindingContext
            ) { 
                Click = ItemClick,
                LongClick = ItemLongClick,
                Check = _checkboxCheckedCommand,
                InputChanged = _inputValueChangedCommand,
                DateClick = _dateValueClickedCommand
            };
        }

        protected override View InflateViewForHolder(ViewGroup parent, int viewType, IMvxAndroidBindingContext bindingContext)
        {

            return base.InflateViewForHolder(parent, viewType, bindingContext);
        }

		public override int GetTableItemViewType (ITableSection section, int innerPosition)
		{
            var item = GetTableSectionItem(section, innerPosition); 

            var headerFooterSection = section as TableHeaderFooterSection;
            if (headerFooterSection != null)
            {
                // The same offset as in GetTableSectionItem, so both methods classify a position
                // in the same way.
                var normalizedIndex = innerPosition + 2;
                if (normalizedIndex == 0)
                {
                    return Resource.Layout.header_cell;
                }

                var count = section.Rows.Count();
                if (normalizedIndex > count)
                {
                    // A footer becomes either the add-button cell or plain footer text, depending
                    // on FooterTypeIdentifier.
                    if(headerFooterSection.FooterTypeIdentifier == TableItemType.NewCell)
                    {
                        return Resource.Layout.add_case_log_button_cell;
                    }

                    return Resource.Layout.footer_cell;
                }
            }

            // Category rows flagged as placeholders get placeholder_cell; all other category rows
            // use logs_cell.
            if (item is TableModelRow<CaseLogCategory>)
            {
                var modelRow = item as TableModelRow<CaseLogCategory>;
                if(modelRow.TypeIdentifier == TableRowType.PlaceholderCategoryRow)
                {
                    return Resource.Layout.placeholder_cell;
                }
                return Resource.Layout.logs_cell;
            }
            if (item is ActionTableRow<CaseLogAction>)
            {
                return Resource.Layout.case_log_checkbox_cell;
            }

            if(item is InputTableRow<CaseLogActionData>)
            {
                return Resource.Layout.case_log_input_cell;
            }

            if(item is TableModelRow<string>)
            {
                return Resource.Layout.info_display_cell;
            }
            if(item is ButtonRow)
            {
                return Resource.Layout.add_case_log_button_cell;
            }

            // Any item matching none of the types above gets an empty cell rather than failing.
            return Resource.Layout.empty_cell_layout;
		}

		public override object GetTableSectionItem (ITableSection section, int innerPosition)
		{
			var headerFooterSection = section as TableHeaderFooterSection;

			if (headerFooterSection != null)
			{
				// Worked example with 3 rows: the section reports 5 positions. Positions 0 and 1
				// become indexes 2 and 3 and return Rows[1] and Rows[2]. Positions 2 to 4 exceed
				// the count and return the footer.
				var normalizedIndex = innerPosition + 2;
				var headerText = headerFooterSection.Header;
				var footerText = headerFooterSection.Footer;

				if (normalizedIndex == 0)
				{
					return new SeamString<string>(headerText);
				}

				var count = section.Rows.Count();
				if (normalizedIndex > count)
				{
					if(headerFooterSection.FooterTypeIdentifier == TableItemType.NewCell)
                    {
                        // The footer text becomes the button title.
                        return new ButtonRow()
                        {
                            Title = footerText
                        };
                    }

					return new SeamString<string>(footerText);
				}

				return headerFooterSection.Rows.ElementAt(normalizedIndex - 1);
			}
			return section.Rows.ElementAt(innerPosition);
		}

		public override int GetTableSectionViews (int position)
		{
			var section = this.ItemsSource.ElementAt (position);
			if (section is TableHeaderFooterSection)
			{
				// Two extra positions beyond the rows; GetTableSectionItem maps them as traced
				// above.
				return section.Rows.Count () + 2;
			}
			else
			{
				return section.Rows.Count ();
			}
		}
	}
}
