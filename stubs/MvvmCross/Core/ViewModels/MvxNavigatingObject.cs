// A small stand-in for MvvmCross written for this project: navigation from view models (and AppStart).

using System;
using System.Collections.Generic;
using MvvmCross.Core.Views;
using MvvmCross.Platform;

namespace MvvmCross.Core.ViewModels
{
    /// <summary>
    /// Builds MvxViewModelRequests and hands them to the IMvxViewDispatcher registered in Mvx.
    /// The first argument gives the target's parameters, the second the presentation values.
    /// </summary>
    public abstract class MvxNavigatingObject : MvxNotifyPropertyChanged
    {
        /// <summary>
        /// Parameters from an object: its simple public properties (an IMvxBundle or an
        /// IDictionary&lt;string,string&gt; passed as object is copied as it is). Also serves ShowViewModel&lt;T&gt;().
        /// </summary>
        protected bool ShowViewModel<TViewModel>(object parameterValuesObject = null, IMvxBundle presentationBundle = null)
            where TViewModel : IMvxViewModel
        {
            return ShowViewModel(typeof(TViewModel), ToParameterValues(parameterValuesObject), presentationBundle);
        }

        /// <summary>Parameters from a bundle (null for none). A bare null first argument comes here.</summary>
        protected bool ShowViewModel<TViewModel>(IMvxBundle parameterBundle, IMvxBundle presentationBundle = null)
            where TViewModel : IMvxViewModel
        {
            return ShowViewModel(typeof(TViewModel), ToParameterValues(parameterBundle), presentationBundle);
        }

        /// <summary>
        /// For the named-argument call ShowViewModel&lt;T&gt;(args: presentationBundle): no parameters,
        /// args is the presentation bundle. Positional calls never pick this overload (the others
        /// win because they need no params expansion); passing anything in notUsed is an error.
        /// </summary>
        protected bool ShowViewModel<TViewModel>(IMvxBundle args, params object[] notUsed)
            where TViewModel : IMvxViewModel
        {
            if (notUsed != null && notUsed.Length > 0)
            {
                throw new ArgumentException("ShowViewModel(args: ...) takes only the presentation bundle.", nameof(notUsed));
            }
            return ShowViewModel(typeof(TViewModel), new Dictionary<string, string>(), args);
        }

        protected bool ChangePresentation(MvxPresentationHint hint)
        {
            return Mvx.Resolve<IMvxViewDispatcher>().ChangePresentation(hint);
        }

        /// <summary>Asks the platform to close the view model's view (an MvxClosePresentationHint).</summary>
        protected bool Close(IMvxViewModel viewModel)
        {
            return ChangePresentation(new MvxClosePresentationHint(viewModel));
        }

        private static bool ShowViewModel(Type viewModelType, IDictionary<string, string> parameterValues, IMvxBundle presentationBundle)
        {
            var request = new MvxViewModelRequest(viewModelType, new MvxBundle(parameterValues), presentationBundle);
            return Mvx.Resolve<IMvxViewDispatcher>().ShowViewModel(request);
        }

        private static IDictionary<string, string> ToParameterValues(object parameterValuesObject)
        {
            if (parameterValuesObject == null)
            {
                return new Dictionary<string, string>();
            }

            var bundle = parameterValuesObject as IMvxBundle;
            if (bundle != null)
            {
                return bundle.Data == null ? new Dictionary<string, string>() : new Dictionary<string, string>(bundle.Data);
            }

            var dictionary = parameterValuesObject as IDictionary<string, string>;
            if (dictionary != null)
            {
                return new Dictionary<string, string>(dictionary);
            }

            return MvxSimpleValues.PropertiesToText(parameterValuesObject);
        }
    }
}
