/*
 * Presentation hint naming a view model to close, with any given arguments stored as a JSON
 * bundle.
 */
using MvvmCross.Core.ViewModels;

namespace Eltalia.MvvmCross.Plugins.Presentation {
	public class ClosePresentationHint : MvxPresentationHint {
		public readonly IMvxViewModel ViewModelToClose;

		public ClosePresentationHint(IMvxViewModel viewModelToClose, PresentationArgs presentationArgs) : base(presentationArgs?.ToBundle() as MvxBundle) {
			ViewModelToClose = viewModelToClose;
		}
	}
}
