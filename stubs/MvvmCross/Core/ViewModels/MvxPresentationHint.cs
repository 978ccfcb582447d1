// A small stand-in for MvvmCross written for this project: presentation hints handed to the view dispatcher.

namespace MvvmCross.Core.ViewModels
{
    public abstract class MvxPresentationHint
    {
        protected MvxPresentationHint()
            : this(null)
        {
        }

        /// <summary>The body may be null; Body is then an empty bundle.</summary>
        protected MvxPresentationHint(MvxBundle body)
        {
            Body = body ?? new MvxBundle();
        }

        public MvxBundle Body { get; private set; }
    }

    /// <summary>Asks the platform to close the view of a view model.</summary>
    public class MvxClosePresentationHint : MvxPresentationHint
    {
        public MvxClosePresentationHint(IMvxViewModel viewModelToClose)
        {
            ViewModelToClose = viewModelToClose;
        }

        public IMvxViewModel ViewModelToClose { get; private set; }
    }
}
