/*
 * Routes MvvmCross navigation either to custom view hosts registered per view-model type or to the
 * default activity presenter. Hosts add and remove themselves through the IDroidCustomPresenter
 * methods. Show, Close and ChangePresentation all consult the same type-to-host map.
 */
using System;
using System.Collections.Generic;
using Android.Content.Res;
using MvvmCross.Core.ViewModels;
using MvvmCross.Droid.Views;
using RENSARIX.Droid.Presenter;
using Eltalia.MvvmCross.Plugins.Presentation;
using MvvmCross.Platform.Droid.Platform;
using MvvmCross.Platform;

namespace RENSARIX.Droid
{
    public class RENSARIXPresenter : MvxAndroidViewPresenter, IDroidCustomPresenter
    {
        /// <summary>
        /// One host per view-model type; registering the same type again replaces the earlier host.
        /// </summary>
        private readonly Dictionary<Type, IDroidViewHost> viewHosts = new Dictionary<Type, IDroidViewHost>();

		public override void Show(MvxViewModelRequest request)
		{
			IDroidViewHost viewHost;

			// A host is used only when one is registered and its CanPresentView accepts the
			// request; otherwise base Show opens the view normally.
			if (viewHosts.TryGetValue(request.ViewModelType, out viewHost) && viewHost.CanPresentView(request))
			{
				var loader = Mvx.Resolve<IMvxViewModelLoader>();
				// The host is handed a view model already loaded from the request's parameter
				// values.
				var viewModel = loader.LoadViewModel(request, new MvxBundle(request.ParameterValues));
				viewHost.PresentView(request, viewModel);
			}
			else
			{
				base.Show(request);
			}
		}

        public override void Close(IMvxViewModel viewModel)
        {
            IDroidViewHost viewHost;
            if (viewHosts.TryGetValue(viewModel.GetType(), out viewHost) && viewHost.CanGoBack())
            {
                viewHost.DismissView();
            }
            // base Close runs even after a host has dismissed the view.
            base.Close(viewModel);
        }

        public override void ChangePresentation(MvxPresentationHint hint)
        {
            if (hint is CloseContextPresentationHint)
            {
                var currentActivity = Mvx.Resolve<IMvxAndroidCurrentTopActivity>();
                // When the top activity can close its own context, it does so and the hint goes no
                // further. Otherwise the hint becomes an ordinary close of ViewModelToClose.
                if (currentActivity.Activity is ICloseContext)
                {
                    ((ICloseContext)currentActivity.Activity).CloseContext();                    
                    return;
                }

                hint = new MvxClosePresentationHint(((CloseContextPresentationHint)hint).ViewModelToClose);
            }
            
            base.ChangePresentation(hint);            
        }

        void IDroidCustomPresenter.Register(Type viewModelType, IDroidViewHost host)
		{
            viewHosts[viewModelType] = host;
		}

        void IDroidCustomPresenter.Unregister(Type viewModelType)
        {
            viewHosts.Remove(viewModelType);
        }

        
    }
}
