/*
 * Base activity that wires every screen to the new-quiz banner and the app-wide messenger while it
 * is in the foreground. OnResume subscribes to alert and quiz messages, attaches the banner's
 * finish handler, and then replays any work waiting in the shared quiz queue. OnPause undoes the
 * subscriptions and hides the banner. Quizzes that arrive as a NewQuizzesAvailableMessage show the
 * banner, and tapping the banner runs the view model's ShowAvailableQuizzesCommand.
 */
using System.Collections.Generic;

using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;

using MvvmCross.Droid.Support.V7.AppCompat;
using MvvmCross.Plugins.Messenger;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;

using Eltalia.MvvmCross.Plugins.Alerts;

using RENSARIX.Common;
using RENSARIX.Common.Models;
using RENSARIX.Core.ViewModels;
using RENSARIX.Repository;

namespace RENSARIX.Droid
{
	public class BaseView : BaseView<BaseViewModel>
	{
	}

	public class BaseView<T> : MvxAppCompatActivity<T> where T : BaseViewModel
	{
		#region Instance Members
		/// <summary>
		/// Shared by all BaseView activities: it is incremented in OnResume and decremented in
		/// OnPause, so it counts the resumed screens.
		/// </summary>
		static int _activeInstanceCount = 0;

		protected MvxSubscriptionToken _alertMessageToken, _newQuizzesToken, _showQuizzesToken;

		protected BannerView mBanner;
		#endregion

		#region Instance Properties
		public IMvxMessenger Messenger
		{
			get
			{
				return Mvx.Resolve<IMvxMessenger>();
			}
		}

		public IQuizQueue QuizQueue
		{
			get
			{
				return Mvx.Resolve<IQuizQueue>();
			}
		}
		#endregion

		#region Static Properties
		public static bool IsInForeground
		{
		    get
		    {
				return _activeInstanceCount > 0;
		    }
		}
		#endregion

		#region Lifecycle
		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			// The activity is passed as the banner's Context; BannerView casts it back to run its
			// timeout on the UI thread.
			mBanner = new BannerView(this);
		}

		protected override void OnResume()
		{
			base.OnResume();

			_activeInstanceCount++;

			ViewModel.NavigatedForward = ViewNavigatedForward;

			// The subscriptions are made before the queue is checked below, because the messages
			// published there must reach this activity's handlers.
			_alertMessageToken = Messenger.SubscribeOnMainThread<AlertMessage>(HandleAlertMessage);
			_newQuizzesToken = Messenger.SubscribeOnMainThread<NewQuizzesAvailableMessage>(OnNewQuizzesAvailable);
			_showQuizzesToken = Messenger.SubscribeOnMainThread<NewQuizzesNotificationMessage>(OnShowQuizzesList);
			mBanner.BannerFinished += HandleBannerFinished;

			// The flag is cleared before publishing so that only one resume acts on it. Posting to
			// the content view delays the publish until the view has been laid out. This
			// activity's OnShowQuizzesList then opens the quiz list.
			if (QuizQueue.ShowQuizzes)
			{
				QuizQueue.ShowQuizzes = false;
				var root = FindViewById(Android.Resource.Id.Content);
				if (root != null)
				{
					root.Post(() =>
					{
						Messenger.Publish(new QuizzesUpdateMessage(new Quiz()));
						Messenger.Publish(new NewQuizzesNotificationMessage(new List<Quiz> { new Quiz() }));
					});
				}
			}
			else if (QuizQueue.HasQuizzes)
			{
				// The queue is drained, so the quizzes are announced once, by whichever screen
				// resumes first.
				var quizzes = QuizQueue.DequeueAll();
				Messenger.Publish(new NewQuizzesAvailableMessage(quizzes));
			}
		}

		protected override void OnPause()
		{
			base.OnPause();

			_activeInstanceCount--;

			ViewModel.NavigatedForward = null;

			Messenger.Unsubscribe<AlertMessage>(_alertMessageToken);
			Messenger.Unsubscribe<NewQuizzesAvailableMessage>(_newQuizzesToken);
			Messenger.Unsubscribe<NewQuizzesNotificationMessage>(_showQuizzesToken);
			mBanner.BannerFinished -= HandleBannerFinished;
			// Hiding the banner on pause stops its panel window from staying on top of the next
			// screen.
			mBanner.Hide();
		}

		protected override void OnDestroy()
		{
			CleanView();

			base.OnDestroy();
		}

		protected virtual void ViewNavigatedForward()
		{
		    
		}

		protected virtual void TryEnqueueQuizzes(List<Quiz> quizzes)
		{
		    // Null or empty lists are ignored, so the queue only ever receives non-empty batches.
		    if (quizzes != null && quizzes.Count > 0)
				QuizQueue.Enqueue(quizzes);
		}
		#endregion

		#region Messenger
		protected virtual void HandleAlertMessage(AlertMessage message)
		{
			this.ShowAlertDialog(message);
		}

		protected virtual void OnNewQuizzesAvailable(NewQuizzesAvailableMessage message)
		{
		    // When notifications are turned off in settings, the message is dropped and not
		    // queued.
		    if (Mvx.Resolve<ISettingsRepository>().IsNotificationEnabled())
			{
				var quizzes = message.Sender as List<Quiz>;
				if (quizzes != null && quizzes.Count > 0)
				{
					var root = FindViewById(Android.Resource.Id.Content);
					if (root != null)
					{
						// Posting delays the banner until the content view exists, so the banner
						// window can be added.
						root.Post(() =>
						{
							mBanner.Show(quizzes);
						});
					}
				}
			}
		}

		protected virtual void OnShowQuizzesList(NewQuizzesNotificationMessage message)
		{
			ViewModel.ShowAvailableQuizzesCommand.Execute();
		}

		protected virtual void HandleBannerFinished(bool canceled, Quiz quiz)
		{
			// Only a tap opens the list; a swipe or a timeout does nothing, and the quiz argument
			// is not used.
			if (!canceled)
				ViewModel.ShowAvailableQuizzesCommand.Execute();
		}
		#endregion

		#region Clean
		protected virtual void CleanView()
		{
			// Runs from OnDestroy, after OnPause has already unsubscribed and hidden the banner.
			mBanner?.Dispose();
			mBanner = null;

			_alertMessageToken?.Dispose();
			_alertMessageToken = null;

			_newQuizzesToken?.Dispose();
			_newQuizzesToken = null;
		}
		#endregion
	}
}
