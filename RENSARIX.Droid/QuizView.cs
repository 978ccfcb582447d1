/*
 * Activity that shows a quiz in a recycler view with next and report buttons. The button labels
 * depend on whether the profile has finished the tutorial. While the activity is resumed it
 * listens for ReloadTableMessage on the main thread. Each message snapshots the top view into an
 * overlay image, slides that snapshot out and slides the refreshed top view in. Both animation
 * handlers unhook themselves and dispose their animation, and the out handler also clears the
 * snapshot. Forward navigation closes the activity, and CleanView drops the recycler reference and
 * disposes the tokens.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.Content;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Eltalia.MvvmCross.Plugins.Localization;
using RENSARIX.Common.Models;
using RENSARIX.Core;
using RENSARIX.Core.ViewModels;
using Eltalia.MvvmCross.Tables;
using Eltalia.MvvmCross.Tables.Droid;
using System.Collections.Generic;

namespace RENSARIX.Droid
{
    [Activity(Theme = "@style/RENSARIXTheme", Label = "DetailQuizzView", LaunchMode = Android.Content.PM.LaunchMode.Standard, ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class QuizView : BaseView
    {
        SmgRecyclerView mRecyclerView;

        protected MvvmCross.Plugins.Messenger.MvxSubscriptionToken alertToken;
        MvvmCross.Plugins.Messenger.MvxSubscriptionToken reloadTableToken;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            OverridePendingTransition(Resource.Animation.abc_slide_in_bottom, Resource.Animation.slide_out_left);
            SetContentView(Resource.Layout.QuizView);

            var btnReport = FindViewById<Button>(Resource.Id.btn_report);
            var btnNext = FindViewById<Button>(Resource.Id.btn_next);

            var profile = MvvmCross.Platform.Mvx.Resolve<IProfile>();
            // Until the tutorial is completed, the next button shows the tutorial label and the
            // report button becomes a skip button.
            if (profile.IsTutorialCompleted)
            {
                btnNext.Text = Localization.GetString(StringKey.ButtonNext);
                btnReport.Text = Localization.GetString(StringKey.ButtonReport);
            }
            else
            {
                btnNext.Text = Localization.GetString(StringKey.QuizTutorialBtn);
                btnReport.Text = Localization.GetString(StringKey.Skip);
            }

            mRecyclerView = FindViewById(Resource.Id.recycler_view) as SmgRecyclerView;
            // The adapter is swapped the same way as in the result view, reusing the binding
            // context of the layout's adapter.
            mRecyclerView.Adapter = new RENSARIXQuizRecyclerAdapter(((RecyclerAdapter)mRecyclerView.Adapter).BindingContext);

            var LayoutManager = (mRecyclerView.GetLayoutManager()) as LinearLayoutManager;
            // The divider follows the layout manager's orientation. The cast assumes the recycler
            // uses a LinearLayoutManager.
            var dividerItemDecoration = new DividerItemDecoration(mRecyclerView.Context, LayoutManager.Orientation);
            dividerItemDecoration.SetDrawable(ContextCompat.GetDrawable(this, Resource.Drawable.divider_grid_recycler));
            mRecyclerView.AddItemDecoration(dividerItemDecoration);
        }

        protected override void OnResume()
        {
            base.OnResume();

            // The subscription is made here and removed in OnPause, so reload animations only run
            // while the screen is in the foreground. The token is kept for unsubscribing.
            reloadTableToken = Messenger.SubscribeOnMainThread<ReloadTableMessage>(OnReloadTable);
        }
        protected override void OnPause()
        {
            Messenger.Unsubscribe<ReloadTableMessage>(reloadTableToken);

            base.OnPause();
        }

        /// <summary>
        /// Once the view has navigated forward, this activity finishes instead of staying behind
        /// the next screen.
        /// </summary>
        protected override void ViewNavigatedForward()
        {
            Finish();
        }

        public override void OnBackPressed()
        {
            ((QuizViewModel)ViewModel).QuitCommand.Execute();
        }

        void OnReloadTable(ReloadTableMessage message)
        {
            AnimateReload();
        }

        void AnimateReload()
        {
            var topView = FindViewById<LinearLayout>(Resource.Id.top_view);
            var zoomedImg = FindViewById<ImageView>(Resource.Id.zoomed_image_view);

            // The drawing cache is switched on only long enough to capture a bitmap, then the
            // earlier setting is restored. The copy is made before DestroyDrawingCache because
            // destroying the cache releases the cached bitmap.
            bool previous = topView.DrawingCacheEnabled;
            topView.DrawingCacheEnabled = true;
            topView.BuildDrawingCache();
            var bmp = topView.DrawingCache.Copy(Bitmap.Config.Argb8888, false);
            topView.DestroyDrawingCache();
            topView.DrawingCacheEnabled = previous;

            // The overlay shows the old content while the live top view is already refreshed. Both
            // animations run for 500 ms: the snapshot slides out left and the top view slides in
            // from the bottom.
            zoomedImg.SetImageBitmap(bmp);

            var animOut = AnimationUtils.LoadAnimation(this, Resource.Animation.slide_out_left);
            animOut.Duration = 500;
            animOut.AnimationEnd += OutEndEventHandler;
            zoomedImg.StartAnimation(animOut);

            var animIn = AnimationUtils.LoadAnimation(this, Resource.Animation.abc_slide_in_bottom);
            animIn.Duration = 500;
            animIn.AnimationEnd += InEndEventHandler;
            topView.StartAnimation(animIn);
        }

        private void OutEndEventHandler(object sender, Animation.AnimationEndEventArgs e)
        {
            // The handler is removed before the animation is disposed, so the event no longer
            // points at this activity.
            e.Animation.AnimationEnd -= OutEndEventHandler;
            e.Animation.Dispose();

            var zoomedImg = FindViewById<ImageView>(Resource.Id.zoomed_image_view);

            // The snapshot drawable is disposed and the image cleared, so the overlay shows
            // nothing once it has slid away.
            zoomedImg.Drawable?.Dispose();
            zoomedImg.SetImageDrawable(null);
        }

        private void InEndEventHandler(object sender, Animation.AnimationEndEventArgs e)
        {
            e.Animation.AnimationEnd -= InEndEventHandler;
            e.Animation.Dispose();
        }

        protected override void OnNewQuizzesAvailable(NewQuizzesAvailableMessage message)
        {
            var quizzes = message.Sender as List<Quiz>;
            TryEnqueueQuizzes(quizzes);
        }

        protected override void OnShowQuizzesList(NewQuizzesNotificationMessage message)
        {
            var quizzes = message.Sender as List<Quiz>;
            TryEnqueueQuizzes(quizzes);
        }

        /// <summary>
        /// Nulls the recycler reference and disposes both subscription tokens before the base
        /// cleanup runs.
        /// </summary>
        protected override void CleanView()
        {
            mRecyclerView = null;

            alertToken?.Dispose();
            alertToken = null;

            reloadTableToken?.Dispose();
            reloadTableToken = null;

            base.CleanView();
        }
    }
}
