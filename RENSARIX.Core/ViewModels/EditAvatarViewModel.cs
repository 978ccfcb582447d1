/*
 * Lets the user pick an avatar from the repository list and store it on the profile. Init wraps
 * each repository avatar in an AvatarViewModel and marks the entry that matches the profile's
 * avatar as selected. Item taps move that selection. Saving writes the choice to Profile.Avatar,
 * then goes on to the quiz during onboarding and closes otherwise.
 */
using System.Collections.Generic;
using System.Linq;
using RENSARIX.Common;
using RENSARIX.Repository;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;

namespace RENSARIX.Core.ViewModels
{
	public class EditAvatarViewModel : BaseViewModel
	{
		#region Fields
		#endregion

		#region Commands

		MvxCommand _closeAvatarCommand;
		public MvxCommand CloseAvatarCommand
		{
			get { return _closeAvatarCommand ?? (_closeAvatarCommand = new MvxCommand(HandleCloseAvatarCommand)); }
		}

		MvxCommand _saveAvatarCommand;
		public MvxCommand SaveAvatarCommand
		{
			get { return _saveAvatarCommand ?? (_saveAvatarCommand = new MvxCommand(HandleSaveAvatarCommand)); }
		}

		MvxCommand<AvatarViewModel> _itemSelectedCommand;
		public MvxCommand<AvatarViewModel> ItemSelectedCommand
		{
			get { return _itemSelectedCommand ?? (_itemSelectedCommand = new MvxCommand<AvatarViewModel>(HandleItemSelectedCommand)); }
		}

		#endregion

		#region Properties

		List<AvatarViewModel> _avatars;
		public List<AvatarViewModel> Avatars
		{
			get{ return _avatars; }
			set
			{
				_avatars = value;
				RaisePropertyChanged(() => Avatars);
			}
		}

		AvatarViewModel _currentAvatar;
		public AvatarViewModel CurrentAvatar
		{
			get{ return _currentAvatar; }
			set
			{
				_currentAvatar = value;
				RaisePropertyChanged(() => CurrentAvatar);
			}
		}

		bool _onboarding;
		public bool OnBoarding
		{
			get{ return _onboarding; }
			set
			{
				_onboarding = value;
			}
		}
		#endregion

		#region Init

		public void Init(bool onboarding)
		{
			_onboarding = onboarding;

			var avatarRepo = Mvx.Resolve<IAvatarRepository> ();
			this.Avatars = avatarRepo.GetAvatars ().Select (a => new AvatarViewModel(a)).ToList();

			AvatarViewModel ava = null;

			if (onboarding) {
				// During onboarding the first avatar is written to the profile at once, so the
				// profile has one even if the user closes without saving. An empty repository list
				// makes this index throw.
				ava = this.Avatars [0];
				this.Profile.Avatar = ava.AvatarModel;
			} else {
				// This wrapper only carries the Id. SelectAvatar looks up the list entry with that
				// Id, so the flag is set on the instance held in Avatars.
				ava = new AvatarViewModel(this.Profile.Avatar);
			}

			SelectAvatar (ava);
		}

		#endregion

		#region Data

		private void SelectAvatar(AvatarViewModel ava) {
			// Matching is by Id. An Id that is not in the list leaves CurrentAvatar and every
			// IsSelected flag unchanged.
			var currentAva = this.Avatars.FirstOrDefault (a => a.Id == ava.Id);
			if (currentAva != null) {
				currentAva.IsSelected = true;
				this.CurrentAvatar = currentAva;
			}
		}

		#endregion

		#region CommandHandlers

		void HandleCloseAvatarCommand()
		{
			CloseContext();
		}

		void HandleSaveAvatarCommand()
		{
			this.Profile.Avatar = this.CurrentAvatar.AvatarModel;
			if (this.OnBoarding) {
				ShowViewModel<QuizViewModel>();
				OnNavigatedForward ();
			} else {
				CloseContext ();
			}
		}

		void HandleItemSelectedCommand(AvatarViewModel selectedAvatar)
		{
			// Clearing the previous flag first keeps at most one avatar marked as selected.
			if (this.CurrentAvatar != null) {
				this.CurrentAvatar.IsSelected = false;
			}
			SelectAvatar (selectedAvatar);
		}

		#endregion
	}
}
