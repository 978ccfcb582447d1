// A small stand-in for MvvmCross written for this project: a request to show a view model.

using System;
using System.Collections.Generic;

namespace MvvmCross.Core.ViewModels
{
    /// <summary>
    /// The view model type, the parameters it is initialised with (ParameterValues) and the values
    /// meant for the platform's presenter (PresentationValues). Both dictionaries start empty.
    /// </summary>
    public class MvxViewModelRequest
    {
        public MvxViewModelRequest()
        {
            ParameterValues = new Dictionary<string, string>();
            PresentationValues = new Dictionary<string, string>();
        }

        public MvxViewModelRequest(Type viewModelType)
            : this()
        {
            ViewModelType = viewModelType;
        }

        /// <summary>Copies the bundles' Data; a null bundle gives empty values.</summary>
        public MvxViewModelRequest(Type viewModelType, IMvxBundle parameterBundle, IMvxBundle presentationBundle)
            : this(viewModelType)
        {
            Copy(parameterBundle, ParameterValues);
            Copy(presentationBundle, PresentationValues);
        }

        public Type ViewModelType { get; set; }

        public IDictionary<string, string> ParameterValues { get; set; }

        public IDictionary<string, string> PresentationValues { get; set; }

        private static void Copy(IMvxBundle bundle, IDictionary<string, string> target)
        {
            if (bundle == null || bundle.Data == null)
            {
                return;
            }
            foreach (var pair in bundle.Data)
            {
                target[pair.Key] = pair.Value;
            }
        }
    }
}
