/*
 * Uses ResourceRowView for every row in every section and leaves items and counts to the base
 * RecyclerAdapter.
 */
using Android.Views;
using RENSARIX.Core;
using MvvmCross.Binding.Droid.BindingContext;
using Eltalia.MvvmCross.Tables.Droid;

namespace RENSARIX.Droid
{
    public class RENSARIXResourcesRecyclerAdapter : RecyclerAdapter
    {
        public RENSARIXResourcesRecyclerAdapter(IMvxAndroidBindingContext bindingContext) : base(bindingContext)
        {
        }

        public override int GetTableItemViewType(Eltalia.MvvmCross.Tables.ITableSection section, int innerPosition)
        {
            return Resource.Layout.ResourceRowView;
        }
    }
}
