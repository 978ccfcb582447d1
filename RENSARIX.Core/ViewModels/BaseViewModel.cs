/*
 * Common base for the app's view models. It raises change notifications for ViewTitle and IsBusy,
 * resolves repositories and services from the MvvmCross container on every read, and provides quiz
 * navigation, push registration and context closing. NavigatedForward lets a view hook a callback
 * that subclasses trigger through OnNavigatedForward.
 */
using System;
using System.Threading.Tasks;
using System.Linq;
using Eltalia.MvvmCross.Plugins.Alerts;
using Eltalia.MvvmCross.Plugins.Presentation;
using Eltalia.MvvmCross.Plugins.Presentation.Models;
using Eltalia.MvvmCross.Plugins.Localization;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform.Converters;
using RENSARIX.Common.Models;
using RENSARIX.Core.Presenters;
using RENSARIX.Repository.Notifications;
using MvvmCross.Platform;
using RENSARIX.Repository;
using MvvmCross.Plugins.Messenger;

namespace RENSARIX.Core.ViewModels
{
	public abstract class BaseViewModel : MvxViewModel
	{
		public Action NavigatedForward { get; set; }

		private MvxCommand<Quiz> showAvailableQuizzesCommand;
		public MvxCommand<Quiz> ShowAvailableQuizzesCommand
		{
			get
			{
				if (showAvailableQuizzesCommand != null)
					return showAvailableQuizzesCommand;
				showAvailableQuizzesCommand = new MvxCommand<Quiz>(HandleShowAvailableQuizzesCommand);
				return showAvailableQuizzesCommand;
			}
		}


		string _viewTitle;
		public string ViewTitle
		{ 
			// Never returns null; an unset title reads as empty.
			get { return _viewTitle ?? (_viewTitle = string.Empty); }               
			protected set
			{
				_viewTitle = value;
				RaisePropertyChanged(
					"ViewTitle");
			}
		}
		bool _isBusy;
		public bool IsBusy
		{
			get { return _isBusy; }
			set
			{
				_isBusy = value;
				RaisePropertyChanged("IsBusy");
			}
		}

		/// <summary>
		/// Resolved again on each access rather than stored, so whatever the container holds at
		/// that moment is returned.
		/// </summary>
		public IProfile Profile
		{
			get
			{
				return Mvx.Resolve<IProfile>();
			}
		}
		public INotificationsRepository NotificationsRepository
		{
			get { return Mvx.Resolve<INotificationsRepository>(); }
		}
		public IQuizzesRepository QuizzesRepository
		{
			get { return Mvx.Resolve<IQuizzesRepository>(); }
		}
        public IMvxMessenger Messenger
        {
            get { return Mvx.Resolve<IMvxMessenger>(); }
        }

		public async Task<bool> CheckUserIsUpToDate()
		{
			// True only when the repository reports zero available quizzes.
			var quizzes = await QuizzesRepository.GetAvailableQuizzes(false);
			if (quizzes.Count() == 0) return true;

			return false;
		}

		/// <summary>
		/// Registers the stored push id with the registration service when one exists. Being async
		/// void, it cannot be awaited and its failures cannot be observed by callers.
		/// </summary>
		public async void TryRegisterQuizNotifications()
		{
			var pushToken = await NotificationsRepository.GetCurrentRegistration();
			if (pushToken != null && pushToken.PushId != null)
				await Mvx.Resolve<IRegistrationService>().RegisterPushId(pushToken.PushId);
		}

		public void CloseContext()
		{
			var presentationHint = new CloseContextPresentationHint(this);
			ChangePresentation(presentationHint);
		}

		/// <summary>
		/// With a quiz, shows QuizViewModel for it in the modal navigation context. With null,
		/// shows QuizzesViewModel at the root context with no parameters.
		/// </summary>
		public virtual void HandleShowAvailableQuizzesCommand(Quiz quiz)
		{
			if (quiz != null)
			{
				ShowViewModel<QuizViewModel>(quiz, new PresentationArgs(PresentationContext.ModalNav).ToBundle());
				return;
			}
			ShowViewModel<QuizzesViewModel>((IMvxBundle)null, new PresentationArgs(PresentationContext.Root).ToBundle());
		}

		protected void OnNavigatedForward()
		{
			NavigatedForward?.Invoke();
		}
	}
}
