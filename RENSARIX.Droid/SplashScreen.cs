/*
 * Launcher activity shown while MvvmCross starts; it is left out of the back stack. On creation it
 * looks for a quiz id on a launcher intent and flags the quiz queue to show quizzes. If the queue
 * cannot be resolved yet, it keeps the id on AppStart instead. Each resume checks push-service
 * availability and shows a Play Services error dialog that cannot be dismissed when it is
 * unavailable.
 */
using System;
using Android.App;
using Android.Content.PM;
using MvvmCross.Core.ViewModels;
using MvvmCross.Droid.Views;
using Android.OS;
using Android.Gms.Common;
using Android.Support.V7.App;
using MvvmCross.Platform;
using RENSARIX.Common;
using Plugin.CurrentActivity;
using RENSARIX.Core;

namespace RENSARIX.Droid
{
    [Activity(
        Label = "RENSARIX"
        , MainLauncher = true
        , Icon = "@mipmap/icon"
        , Theme = "@style/Theme.Splash"
        , NoHistory = true
        )]
    public class SplashScreen : MvxSplashScreenActivity
    {

        public SplashScreen()
            : base(Resource.Layout.SplashScreen)
        {
        }

        protected override async void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            //show quiz immediately if the app has been launched by tapping a notification         
            if (this.Intent != null && this.Intent.Action == Android.Content.Intent.ActionMain)
            {
                // Extras is null for a launch without extras, so quizId is then null as well.
                string quizId = this.Intent.Extras?.GetString("quizId");

                try
                {
                    var quizQueue = Mvx.Resolve<IQuizQueue>();
                    if (quizId != null)
                    {
                      quizQueue.ShowQuizzes = true;
                    }
                    
                    // The splash closes only when the queue resolved; on failure it stays open for
                    // normal startup.
                    Finish();
                }
                catch (Exception e)
                {
                    // Reached when resolving the queue throws, as Mvx.Resolve does for an
                    // unregistered type; the id, possibly null, is kept on AppStart instead.
                    AppStart.QuizId = quizId;
                }

            }

        }
		
		public static readonly int InstallGooglePlayServicesId = 1000;

        protected override void OnResume()
        {
            base.OnResume();
            string msg;
            int resultCode;
            if (!GCMUtils.IsPlayServicesAvailable(out msg, out resultCode))
            {
                Dialog errorDialog = GoogleApiAvailability.Instance.GetErrorDialog(this, resultCode, InstallGooglePlayServicesId);
                errorDialog.SetCancelable(false);
                errorDialog.Show();
            }
        }
    }
}
