/*
 * Three list screens follow the same steps. Each inflates a bound layout and finds the
 * SmgRecyclerView in it. It then replaces the adapter that layout created with a screen-specific
 * one that reuses the old adapter's binding context. The home screen also adds an options menu
 * whose settings item runs the view model's command. It publishes a message on each resume so the
 * user score is redrawn.
 */
using RENSARIX.Core.ViewModels;
using Android.OS;
using Android.Views;
using Android.Content;
using MvvmCross.Droid.Support.V7.RecyclerView;
using Android.Support.V7.Widget;
using MvvmCross.Droid.FullFragging.Fragments;
using MvvmCross.Binding.Droid.BindingContext;
using Eltalia.MvvmCross.Tables.Droid;
using Android.Support.V7.Widget.Helper;
using MvvmCross.Platform;
using MvvmCross.Plugins.Messenger;
using RENSARIX.Common;

namespace RENSARIX.Droid
{
    public class HomeFragment : MvxFragment<HomeViewModel>
    {
        private SmgRecyclerView mRecyclerView;

        public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Without this flag Android never calls OnCreateOptionsMenu for this fragment.
            SetHasOptionsMenu(true);
            base.OnCreateView(inflater, container, savedInstanceState);
            // The binding context must exist before BindingInflate, which attaches the layout's
            // bindings to ViewModel.
            this.EnsureBindingContextIsSet(inflater);
            var view = this.BindingInflate(Resource.Layout.fragment_recycler1, container, false);
            mRecyclerView = view.FindViewById(Resource.Id.recycler) as SmgRecyclerView;
            // The cast expects the inflated recycler to already hold a RecyclerAdapter. Its
            // binding context goes to the new adapter, so item bindings keep the same source.
            mRecyclerView.Adapter = new RENSARIXHomeRecyclerAdapter(((RecyclerAdapter)mRecyclerView.Adapter).BindingContext);
            return view;
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            inflater.Inflate(Resource.Menu.home_menu, menu); ;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.settings:
                    ViewModel.ShowSettingsCommand.Execute();
                    break;
            }
            // Settings is handled and still passes to base, whose result is returned for every
            // item.
            return base.OnOptionsItemSelected(item);
        }

        public override void OnResume()
        {
            base.OnResume();
            // A fresh object is the message sender, and a message goes out on every resume,
            // including on return from settings.
            Mvx.Resolve<IMvxMessenger>().Publish(new RedrawUserScoreMessage(new object()));

        }
    }


    public class ContactFragment : MvxFragment<ContactViewModel>
    {
        private SmgRecyclerView mRecyclerView;

        public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            this.EnsureBindingContextIsSet(inflater);
            var view = this.BindingInflate(Resource.Layout.fragment_recycler1, container, false);
            mRecyclerView = view.FindViewById(Resource.Id.recycler) as SmgRecyclerView;
            mRecyclerView.Adapter = new RENSARIXContactUsRecyclerAdapter(((RecyclerAdapter)mRecyclerView.Adapter).BindingContext);
            return view;
        }
    }


    public class ResourcesFragment : MvxFragment<ResourcesViewModel>
    {
        private SmgRecyclerView mRecyclerView;

        public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            this.EnsureBindingContextIsSet(inflater);
            // Unlike the other two screens, resources inflate fragment_recycler4.
            var view = this.BindingInflate(Resource.Layout.fragment_recycler4, container, false);
            mRecyclerView = view.FindViewById(Resource.Id.recycler) as SmgRecyclerView;
            mRecyclerView.Adapter = new RENSARIXResourcesRecyclerAdapter(((RecyclerAdapter)mRecyclerView.Adapter).BindingContext);
            return view;
        }
    }
}
