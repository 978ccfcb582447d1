/*
 * Maps the case log table to cells by each row's TypeIdentifier. Text rows and string-model
 * category rows are wrapped as SeamString values for binding, and all other rows are returned
 * unchanged. Rows of an unlisted type get view type 0.
 */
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
using Android.Text;
using Android.Gms.Common;
using Android.Graphics;
using MvvmCross.Binding.Droid.Views;
using Eltalia.MvvmCross.Tables.Droid;

namespace RENSARIX.Droid
{
    public class RENSARIXCaseLogRecyclerAdaper : RecyclerAdapter
    {
        public RENSARIXCaseLogRecyclerAdaper(IMvxAndroidBindingContext bindingContext) :
        base(bindingContext)
        {

        }

        public override int GetTableItemViewType(ITableSection section, int innerPosition)
        {
            var item = section.Rows.ElementAt(innerPosition);

            if (item.TypeIdentifier == TableRowType.TextRow)
            {
                return Resource.Layout.info_display_cell;
            }

            // Placeholder and case log rows share the logs_cell layout.
            if (item.TypeIdentifier == TableRowType.PlaceholderCategoryRow
                || item.TypeIdentifier == TableRowType.CaseLogRow)
            {
                return Resource.Layout.logs_cell;
            }

            if (item.TypeIdentifier == TableRowType.ExportButtonRow)
            {
                return Resource.Layout.export_row;
            }

            if (item.TypeIdentifier == TableRowType.CategoryRow)
            {
                return Resource.Layout.category_cell;
            }

            if(item.TypeIdentifier == TableRowType.ContactLinkRow)
            {
                return Resource.Layout.contacts_cell;
            }

            // Any unlisted row type gets 0.
            return 0;
        }

        public override object GetTableSectionItem(ITableSection section, int innerPosition)
        {
            var item = section.Rows.ElementAt(innerPosition);
            if (item.TypeIdentifier ==  TableRowType.TextRow)
            {
                var textItem = item as ITableModelRow<string>;
                // Text rows are assumed to carry a string Model.
                return new SeamString<string>(textItem.Model);
            }
            if(item.TypeIdentifier ==  TableRowType.CategoryRow)
            {
                var textItem = item as ITableModelRow<string>;
                // A category row without a string model is not wrapped; it falls through to the
                // raw row.
                if (textItem != null)
                {
                    return new SeamString<string>(textItem.Model);
                }

            }
            return section.Rows.ElementAt(innerPosition);
        }
    }
}
