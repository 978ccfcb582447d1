/*
 * Two portrait activities. SettingsView opens with a slide animation and shows a localized title
 * and a settings list, whose recycler adapter is swapped for RENSARIXSettingsAdapter. Its back
 * header finishes the activity with a different animation. EditAvatarView branches on
 * EditAvatarViewModel.OnBoarding. When true it slides in, labels its button Save, hides Back,
 * ignores back presses and queues incoming quizzes. Otherwise it labels the button Continue, shows
 * Back, allows back presses and shows quizzes in a banner. Both quiz messages pass through
 * TryEnqueueQuizzes.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using Android.Views;

using RENSARIX.Common.Models;
using RENSARIX.Core;
using RENSARIX.Core.ViewModels;
using RENSARIX.Droid.Adapters;

using MvvmCross.Platform;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Plugins.Messenger;

using Eltalia.MvvmCross.Plugins.Localization;
using Eltalia.MvvmCross.Tables.Droid;

namespace RENSARIX.Droid.Views.Settings
{
	[Activity(Label = "SettingsView", Theme = "@style/RENSARIXTheme", LaunchMode = LaunchMode.Standard, ScreenOrientation = ScreenOrientation.Portrait)]
	public class SettingsView : BaseView
	{
		private SmgRecyclerView mRecyclerView;
		
		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			// Applies the slide-up enter animation to this activity's opening transition.
			OverridePendingTransition(Resource.Animation.slide_up, Resource.Animation.slide_down);

			SetContentView(Resource.Layout.view_settings);

			(FindViewById(Resource.Id.text_title) as TextView).Text = Localization.GetString(StringKey.Settings);
			FindViewById(Resource.Id.view_header_back).Click += (sender, e) =>
			{
				Finish();
				// Called after Finish so the transition applies to this activity's exit.
				OverridePendingTransition(Resource.Animation.dialog_left, Resource.Animation.dialog_right);
			};
			mRecyclerView = FindViewById(Resource.Id.recycler_view) as SmgRecyclerView;
			// Reuses the binding context of the adapter the layout created, so the layout must
			// supply a RecyclerAdapter.
			mRecyclerView.Adapter = new RENSARIXSettingsAdapter((mRecyclerView.Adapter as RecyclerAdapter).BindingContext);
		}
	}

	[Activity(Label = "EditAvatarView", Theme = "@style/RENSARIXTheme", LaunchMode = LaunchMode.Standard, ScreenOrientation = ScreenOrientation.Portrait)]
	public class EditAvatarView : BaseView
	{
		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			// The flag holds the view model's OnBoarding value and drives the animation, labels,
			// Back visibility and quiz handling below.
			bool isSettings = (ViewModel as EditAvatarViewModel).OnBoarding;
			if (isSettings)
			{
				OverridePendingTransition(Resource.Animation.slide_up, Resource.Animation.slide_down);
			}
			SetContentView(Resource.Layout.view_edit_avatar);

			(FindViewById(Resource.Id.text_title) as TextView).Text = Localization.GetString(StringKey.EditAvatar);

			(FindViewById(Resource.Id.button_edit_avatar) as Button).Text = (isSettings) ? Localization.GetString(StringKey.Save) : Localization.GetString(StringKey.Continue);
			Button back = FindViewById(Resource.Id.button_back) as Button;
			back.Text = Localization.GetString(StringKey.Back);
			// Back stays hidden whenever the OnBoarding flag is true.
			back.Visibility = (isSettings) ? ViewStates.Gone : ViewStates.Visible;
		}

		protected override void ViewNavigatedForward()
		{
			// Moving forward finishes this activity, so it does not stay in the back stack.
			Finish();
		}

		public override void OnBackPressed()
		{
			// Back presses do nothing while OnBoarding is true.
			if (!(ViewModel as EditAvatarViewModel).OnBoarding)
			{
				base.OnBackPressed();
			}
		}
		protected override void TryEnqueueQuizzes(System.Collections.Generic.List<Quiz> quizzes)
		{
			// A null list, from a failed cast of the sender, or an empty list is ignored.
			if (quizzes != null && quizzes.Count > 0)
			{
				if ((ViewModel as EditAvatarViewModel).OnBoarding)
				{
					QuizQueue.Enqueue(quizzes);
				}
				else
				{
					// The banner is shown only when the content view exists.
					View v = FindViewById(Android.Resource.Id.Content);
					if (v != null)
					{
						// Posting defers the banner until the content view's message queue runs it
						// on the UI thread.
						v.Post(() =>
						{
							mBanner.Show(quizzes);
						});
					}
				}
			}
		}
		protected override void OnNewQuizzesAvailable(NewQuizzesAvailableMessage message)
		{
			// The as cast gives null when the sender is not a List<Quiz>, and TryEnqueueQuizzes
			// then skips it.
			System.Collections.Generic.List<Quiz> quizzes = message.Sender as
																System.Collections.Generic.List<Quiz>;
			TryEnqueueQuizzes(quizzes);
		}

		protected override void OnShowQuizzesList(NewQuizzesNotificationMessage message)
		{
			System.Collections.Generic.List<Quiz> quizzes = message.Sender as
																System.Collections.Generic.List<Quiz>;
			// Both message kinds share the same null, empty and OnBoarding checks.
			TryEnqueueQuizzes(quizzes);
		}
		
	}
}
