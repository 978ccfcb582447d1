/*
 * Wraps an Avatar model for binding. Id and ImageName read and write straight through to the model
 * and raise no change notification, while IsSelected is kept only here and does notify listeners.
 */
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using RENSARIX.Common;

namespace RENSARIX.Core.ViewModels
{
	public class AvatarViewModel : MvxViewModel
	{
		Avatar avatarModel;
		bool isSelected;

		public Avatar AvatarModel
		{
			get { return avatarModel; }
		}
		
		public int Id {
			get {
				return avatarModel.Id;
			}
			set {
				avatarModel.Id = value;
			}
		}
		
		public string ImageName {
			get {
				return avatarModel.ImageName;
			}
			set {
				avatarModel.ImageName = value;
			}
		}
		
		public bool IsSelected {
			get {
				return isSelected;
			}
			set {
				isSelected = value;
				RaisePropertyChanged("IsSelected");
			}
		}
		
		/// <summary>
		/// The avatar must not be null, because every property except IsSelected dereferences it.
		/// </summary>
		public AvatarViewModel(Avatar avatar)
		{
			avatarModel = avatar;
		}
	}
}
