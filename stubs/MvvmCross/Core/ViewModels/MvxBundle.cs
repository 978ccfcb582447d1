// A small stand-in for MvvmCross written for this project: string-keyed bundles passed when navigating.

using System.Collections.Generic;

namespace MvvmCross.Core.ViewModels
{
    public interface IMvxBundle
    {
        IDictionary<string, string> Data { get; }
    }

    /// <summary>Wraps the given dictionary (an empty one if null), so Data is never null.</summary>
    public class MvxBundle : IMvxBundle
    {
        public MvxBundle(IDictionary<string, string> data = null)
        {
            Data = data ?? new Dictionary<string, string>();
        }

        public IDictionary<string, string> Data { get; private set; }
    }
}
