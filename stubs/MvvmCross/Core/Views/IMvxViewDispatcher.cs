// A small stand-in for MvvmCross written for this project: where navigation requests go.
// The platform (the console host) registers an implementation in Mvx.

using MvvmCross.Core.ViewModels;

namespace MvvmCross.Core.Views
{
    public interface IMvxViewDispatcher
    {
        bool ShowViewModel(MvxViewModelRequest request);

        bool ChangePresentation(MvxPresentationHint hint);
    }
}
