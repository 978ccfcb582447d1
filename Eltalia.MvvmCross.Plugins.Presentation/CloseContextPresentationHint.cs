/*
 * Presentation hint that carries a view model to close, plus optional presentation arguments
 * packed into the base bundle as JSON; with no arguments, the bundle is null.
 */
using MvvmCross.Core.ViewModels;

namespace Eltalia.MvvmCross.Plugins.Presentation {
	public class CloseContextPresentationHint : MvxPresentationHint {
		public IMvxViewModel ViewModelToClose { get; private set; }

		public CloseContextPresentationHint(IMvxViewModel viewModelToClose) : this(viewModelToClose, null) { }
		public CloseContextPresentationHint(IMvxViewModel viewModelToClose, PresentationArgs args) : base(args?.ToBundle() as MvxBundle) {
			this.ViewModelToClose = viewModelToClose;
		}
	}
}
