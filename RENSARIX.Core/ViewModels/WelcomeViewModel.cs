/*
 * Its one command opens avatar editing with onboarding = true as the navigation parameter, then
 * calls OnNavigatedForward.
 */
namespace RENSARIX.Core.ViewModels
{
	using MvvmCross.Core.ViewModels;
	using RENSARIX.Common;
	using Eltalia.MvvmCross.Plugins.Presentation;
	using RENSARIX.Core.Presenters;

	public class WelcomeViewModel : BaseViewModel
	{
		MvxCommand showAvatarCommand;
		public MvxCommand ShowAvatarCommand 
		{
			get
			{
				return showAvatarCommand ?? (showAvatarCommand = new MvxCommand(HandleShowAvatarCommand));
			}
		}

		void HandleShowAvatarCommand()
		{
			ShowViewModel<EditAvatarViewModel>(new { onboarding = true });
			OnNavigatedForward();
		}
	}
}
