/*
 * Builds the dashboard pages from the dashboard view model's tab requests. The page count is the
 * number of requests. Each page loads a new view model from its request and parameters and wraps
 * it in the fragment class that matches the request's view model type; a type with no match yields
 * a null fragment.
 */
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using Android.Support.V13.App;
using Android.App;
using MvvmCross.Droid.FullFragging.Fragments;
using System.Linq;
using RENSARIX.Core.ViewModels;
using RENSARIX.Droid.Fragments;

namespace RENSARIX.Droid
{
    public class FragmentsAdapter : FragmentStatePagerAdapter
    {
		public FragmentsAdapter(DashboardViewModel vm, FragmentManager fm) : base(fm) 
        {
            // The loader is resolved once from the MvvmCross IoC container and reused for every
            // page.
            ViewModelLoader = Mvx.Resolve<IMvxViewModelLoader>();
			ContainerViewModel = vm;
		}
		
		public IMvxViewModelLoader ViewModelLoader { get; private set; }

        public DashboardViewModel ContainerViewModel { 
		  get;
		  set;
		}

        public override int Count
        {
            // The requests are enumerated again on every read, so Count always follows the current
            // sequence.
            get { return ContainerViewModel.TabViewModelRequests.Count(); }
        }

        /// <summary>
        /// The state pager may call this again for a position whose fragment was destroyed, and
        /// each call loads the view model from the request again.
        /// </summary>
        public override Fragment GetItem(int position)
        {
			//get a request from the collection
			var request = ContainerViewModel.TabViewModelRequests.ToArray() [position];
			
			//load a new ViewModel - T - using the request:
			var viewModel = ViewModelLoader.LoadViewModel(request, new MvxBundle (request.ParameterValues));
			
			//create an MvxFragment<T> 
			MvxFragment fragment = null;
			if (request.ViewModelType == typeof(HomeViewModel))
			{
				fragment = new HomeFragment ();
			}
			else if (request.ViewModelType == typeof(ContactViewModel))
			{
                fragment = new ContactFragment();
			}
            else if (request.ViewModelType == typeof(ResourcesViewModel))
            {
                fragment = new ResourcesFragment();
            }
            else if (request.ViewModelType == typeof(CaseLogViewModel))
            {
                fragment = new CaseLogFragment();
            }
            else if (request.ViewModelType == typeof(NotificationsViewModel))
            {
                fragment = new NotificationsFragment();
            }
            //set the ViewModel
            if (fragment != null)
			    fragment.ViewModel = viewModel;

            //return it!
            return fragment;
        }
	}
}
