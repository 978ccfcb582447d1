/*
 * Maps the common contacts table to cells. Every position in a header/footer section uses the
 * section_item layout, while other sections report view type 0. Items come straight from the
 * section's rows. Header/footer sections report one more position than they have rows.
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
using Android.Text;
using Android.Gms.Common;
using Android.Graphics;
using Eltalia.MvvmCross.Tables.Droid;

namespace RENSARIX.Droid
{
	public class RENSARIXCommonContactsRecyclerAdapter : RecyclerAdapter
	{
		public RENSARIXCommonContactsRecyclerAdapter (IMvxAndroidBindingContext bindingContext) : 
		base(bindingContext)
		{

		}

		public override int GetTableItemViewType (ITableSection section, int innerPosition)
		{
			var headerFooterSection = section as TableHeaderFooterSection;
			if (headerFooterSection != null)
			{
				// One is added here and subtracted again below, so a row position p reads Rows[p].
				var normalizedIndex = innerPosition + 1;
				if (normalizedIndex == 0)
				{
					return Resource.Layout.section_item_header;
				}

				return Resource.Layout.section_item;
			}
			else
			{
				// Sections without header or footer get view type 0.
				return 0;
			}
		}

		public override object GetTableSectionItem (ITableSection section, int innerPosition)
		{
			var headerFooterSection = section as TableHeaderFooterSection;

			if (headerFooterSection != null)
			{
				var normalizedIndex = innerPosition + 1;
				var headerText = headerFooterSection.Header;

				if (normalizedIndex == 0)
				{
					return new SeamString<string> (headerText);
				}

				return section.Rows.ElementAt (normalizedIndex - 1);
			}

			return section.Rows.ElementAt (innerPosition);
		}

		public override int GetTableSectionViews (int position)
		{
			var section = this.ItemsSource.ElementAt (position);

			if (section is TableHeaderFooterSection)
			{
				// One position beyond the row count.
				return section.Rows.Count () + 1;
			}
			else
			{
				return section.Rows.Count ();
			}
		}
	}
}
