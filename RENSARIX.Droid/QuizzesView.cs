/*
 * Lists the user's quizzes: sets up the header, back navigation and quiz adapter, then subscribes
 * to quiz-update messages that make the view model reload its table. CleanView removes the
 * subscription and the list reference.
 */
using Android.App;
using Android.OS;
using RENSARIX.Core.ViewModels;
using RENSARIX.Core;
using Android.Widget;
using MvvmCross.Plugins.Messenger;
using MvvmCross.Platform;
using RENSARIX.Common.Models;
using Android.Support.Design.Widget;
using Android.Support.V4.View;
using Eltalia.MvvmCross.Tables;
using Eltalia.MvvmCross.Tables.Droid;
using RENSARIX.Core.Services;

namespace RENSARIX.Droid
{
	[Activity(Label = "QuizzesView"
		, Theme = "@style/RENSARIXTheme"
		, LaunchMode = Android.Content.PM.LaunchMode.Multiple
		, ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
	public class QuizzesView : BaseView
	{
		MvxSubscriptionToken NotificationUpdateQuizzes;
		SmgRecyclerView mRecyclerView;
		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			OverridePendingTransition(Resource.Animation.slide_in_up, Resource.Animation.hold);
			SetContentView(Resource.Layout.QuizzesView);

			(FindViewById(Resource.Id.NavHeader) as TextView).Text = Eltalia.MvvmCross.Plugins.Localization
			                                                              .Localization.GetString(StringKey.MyQuizzesTitle);
			// The exit transition is overridden right after Finish so that it applies to this
			// activity closing.
			FindViewById(Resource.Id.NavBack).Click += (sender, e) => 
			{
				Finish();
				OverridePendingTransition(Android.Resource.Animation.FadeIn, Resource.Animation.slide_out_down);
			};

			mRecyclerView = FindViewById(Resource.Id.QuizzesAdapter) as SmgRecyclerView;
			mRecyclerView.Adapter = new RENSARIXQuizzesRecyclerAdapter(mRecyclerView.Adapter.BindingContext);

			// Zero elevation removes the app bar's shadow above the list.
			Android.Support.V4.View.ViewCompat.SetElevation(FindViewById(Resource.Id.AppBarLayout) as AppBarLayout, 0);

			SubscribeToMessages();
		}
		#region Messenger

		void SubscribeToMessages()
		{
			// Any earlier token is released first, so repeated calls never leave two live
			// subscriptions.
			UnsubscribeFromMessages();


			// The handler runs on the main thread. The token has to be kept because Unsubscribe
			// needs it.
			NotificationUpdateQuizzes = Messenger.SubscribeOnMainThread<QuizzesUpdateMessage>(OnUpdateQuizzes);
		}

		void UnsubscribeFromMessages()
		{
			if (NotificationUpdateQuizzes != null)
			{
				Messenger.Unsubscribe<QuizzesUpdateMessage>(NotificationUpdateQuizzes);
				NotificationUpdateQuizzes.Dispose();
				NotificationUpdateQuizzes = null;
			}
		}

		void OnUpdateQuizzes(QuizzesUpdateMessage quizMessage)
		{
			var sender = quizMessage.Sender as Quiz;
			// A completed Quiz as sender switches the table to the Completed tab. Any other
			// sender, a quiz still in progress or no quiz at all, passes null, which names no tab.
			SelectedQuizzes? newSelection = sender != null && sender.IsComplete ? SelectedQuizzes.Completed : default(SelectedQuizzes?);
			((QuizzesViewModel)ViewModel).ReloadTable(newSelection);
		}

		#endregion

		/// <summary>
		/// Every banner close, cancelled or not, reloads the table on the Available tab.
		/// </summary>
		protected override void HandleBannerFinished(bool canceled, Quiz quiz)
		{
			((QuizzesViewModel)ViewModel).ReloadTable(SelectedQuizzes.Available);
		}

        protected override void CleanView()
        {
            UnsubscribeFromMessages();

            mRecyclerView = null;

            base.CleanView();
        }         
	}

}
