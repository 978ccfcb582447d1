/*
 * Shows the case log tab as a bound fragment. It inflates its layout through the MvvmCross binding
 * context and replaces the recycler's adapter with a case-log adapter that keeps the same binding
 * context. It also puts an add action in the toolbar that runs the view model's add command.
 */
using Android.Content;
using Android.OS;
using Android.Provider;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using RENSARIX.Core;
using RENSARIX.Core.ViewModels;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Droid.FullFragging.Fragments;
using MvvmCross.Droid.FullFragging.Views;
using MvvmCross.Platform;
using MvvmCross.Plugins.Messenger;
using Eltalia.MvvmCross.Plugins.Localization;
using Eltalia.MvvmCross.Tables.Droid;

namespace RENSARIX.Droid
{
    public class CaseLogFragment : MvxFragment<CaseLogViewModel> 
    {
        private SmgRecyclerView mRecyclerView;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Without this flag Android never calls OnCreateOptionsMenu for this fragment, so the
            // add action would not appear.
            this.SetHasOptionsMenu(true);

            base.OnCreateView(inflater, container, savedInstanceState);

            this.EnsureBindingContextIsSet(inflater);

            var view = this.BindingInflate(Resource.Layout.CaseLogView, container, false);

            mRecyclerView = view.FindViewById(Resource.Id.recyclerView) as SmgRecyclerView;
            // The recycler must already hold a RecyclerAdapter after BindingInflate. Its binding
            // context is handed to the replacement so that rows still bind against this fragment's
            // view model.
            mRecyclerView.Adapter = new RENSARIXCaseLogRecyclerAdaper(((RecyclerAdapter)mRecyclerView.Adapter).BindingContext);

            return view;
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            inflater.Inflate(Resource.Menu.add, menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if(item.ItemId == Resource.Id.action_add)
            {
                ViewModel.AddCaseLogCommand.Execute();
            }
            // The base result is returned even after the command runs, so the menu event is not
            // reported as consumed here.
            return base.OnOptionsItemSelected(item);
        }
    }
}
