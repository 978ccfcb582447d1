/*
 * Activity for the welcome screen. OnCreate installs the toolbar as the action bar with its title
 * hidden, then fills the start button, headline and subtext with localized strings. The back
 * button is ignored, and forward navigation finishes the activity. Both quiz messages pass their
 * sender to TryEnqueueQuizzes.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Widget;
using RENSARIX.Common.Models;
using RENSARIX.Core;
using RENSARIX.Core.ViewModels;
using Eltalia.MvvmCross.Tables;
using Eltalia.MvvmCross.Plugins.Localization;
using Eltalia.MvvmCross.Tables.Droid;

namespace RENSARIX.Droid
{
    [Activity(Theme = "@style/RENSARIXTheme", Label = "VictimQuizView", LaunchMode = Android.Content.PM.LaunchMode.Standard, ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class WelcomeView : BaseView
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            OverridePendingTransition(Resource.Animation.abc_slide_in_bottom, Resource.Animation.slide_out_left);
            SetContentView(Resource.Layout.WelcomeView);

            var toolbar = FindViewById(Resource.Id.toolbar) as Android.Support.V7.Widget.Toolbar;
            // The toolbar becomes the support action bar, and its title text is turned off so only
            // the layout's own content shows.
            SetSupportActionBar(toolbar);
            SupportActionBar.SetDisplayShowTitleEnabled(false);

            // Views are found and cast with "as". If one of these ids is missing from the layout,
            // the text assignment that follows throws.
            var btnStart = FindViewById(Resource.Id.btn_start) as Button;
            btnStart.Text = Localization.GetString(StringKey.StartBtn);

            var headline = FindViewById(Resource.Id.headline) as TextView;
            headline.Text = Localization.GetString(StringKey.HeadlineText);

            var subtext = FindViewById(Resource.Id.subtext) as TextView;
            subtext.Text = Localization.GetString(StringKey.SubtextText);
        }

        /// <summary>
        /// Finishing after forward navigation means this screen does not reappear when the user
        /// presses back from the next one.
        /// </summary>
        protected override void ViewNavigatedForward()
        {
            Finish();
        }

        /// <summary>
        /// The empty override swallows the back button, so this screen can only be left through
        /// forward navigation.
        /// </summary>
        public override void OnBackPressed() { }

        protected override void OnNewQuizzesAvailable(NewQuizzesAvailableMessage message)
        {
            // A sender that is not a List<Quiz> is passed on as null.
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
