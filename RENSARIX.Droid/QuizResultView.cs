/*
 * Activity that lists a quiz result in a recycler view. OnCreate swaps in
 * RENSARIXQuizResultRecyclerAdapter and reuses the binding context of the adapter already attached
 * by the layout. Back presses go to the view model's QuitCommand. Both quiz messages pass their
 * sender to TryEnqueueQuizzes.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using RENSARIX.Common.Models;
using RENSARIX.Core.ViewModels;
using Eltalia.MvvmCross.Tables.Droid;

namespace RENSARIX.Droid
{
    [Activity(Label = "DetailQuizzView", Theme = "@style/RENSARIXTheme", LaunchMode = Android.Content.PM.LaunchMode.Standard, ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class QuizResultView : BaseView
    {
        SmgRecyclerView mRecyclerView;

        protected MvvmCross.Plugins.Messenger.MvxSubscriptionToken alertToken;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            OverridePendingTransition(Resource.Animation.abc_slide_in_bottom, Resource.Animation.slide_out_left);
            SetContentView(Resource.Layout.QuizResultView);

            mRecyclerView = FindViewById(Resource.Id.recycler_view) as SmgRecyclerView;
            // The old adapter is read before it is replaced so the new one shares its binding
            // context. The cast expects the inflated view to already hold a RecyclerAdapter.
            mRecyclerView.Adapter = new RENSARIXQuizResultRecyclerAdapter(((RecyclerAdapter)mRecyclerView.Adapter).BindingContext);
        }

        /// <summary>
        /// Back does not finish the activity directly; what happens next is left to QuitCommand.
        /// </summary>
        public override void OnBackPressed()
        {
            ((QuizResultViewModel)ViewModel).QuitCommand.Execute();
        }

        protected override void OnNewQuizzesAvailable(NewQuizzesAvailableMessage message)
        {
            // The sender is cast with "as", so a sender that is not a List<Quiz> reaches
            // TryEnqueueQuizzes as null.
            var quizzes = message.Sender as List<Quiz>;
            TryEnqueueQuizzes(quizzes);
        }

        protected override void OnShowQuizzesList(NewQuizzesNotificationMessage message)
        {
            var quizzes = message.Sender as List<Quiz>;
            TryEnqueueQuizzes(quizzes);
        }
    }
}
