/*
 * Shows a list of questions in a recycler. It swaps in the questions adapter, keeping the binding
 * context, and sets a localized help label. The close button finishes the activity with a
 * slide-out animation. CloseContext returns to an existing VictimQuizView.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using RENSARIX.Core;
using RENSARIX.Core.ViewModels;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Support.V7.Widget;
using Eltalia.MvvmCross.Plugins.Localization;
using MvvmCross.Plugins.Messenger;
using MvvmCross.Platform;
using Eltalia.MvvmCross.Tables;
using Eltalia.MvvmCross.Tables.Droid;
using Android.Content;

namespace RENSARIX.Droid
{
    [Activity(Label = "QuestionsView", Theme = "@style/RENSARIXTheme", ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.Multiple)]
    public class QuestionsView : BaseView, ICloseContext
    {
        SmgRecyclerView mRecyclerView;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // The entering animation is set right after OnCreate starts so that the slide-in plays
            // when the activity opens.
            OverridePendingTransition(Resource.Animation.slide_in_right, Resource.Animation.slide_out_left);

            SetContentView(Resource.Layout.QuestionsView);
            ((TextView)FindViewById(Resource.Id.helpbutton)).Text = Localization.GetString(StringKey.Help);

            FindViewById(Resource.Id.close_button).Click += (object sender, EventArgs e) =>
            {
                Finish();
                // This runs after Finish so that the slide-out replaces the default exit
                // animation.
                OverridePendingTransition(Resource.Animation.stay, Resource.Animation.slide_out_right);
            };

            mRecyclerView = FindViewById(Resource.Id.recyclerView) as SmgRecyclerView;

			// The recycler must already hold a RecyclerAdapter from the layout bindings, because
			// its binding context is reused.
			mRecyclerView.Adapter = new RENSARIXQuestionsRecyclerAdapter(((RecyclerAdapter)mRecyclerView.Adapter).BindingContext);
        }

        public void CloseContext()
        {
            var intent = new Intent(this, typeof(VictimQuizView));
            // ClearTop removes the activities above an existing VictimQuizView, this one included.
            // SingleTop hands the intent to that instance instead of creating a new one.
            intent.AddFlags(ActivityFlags.ClearTop | ActivityFlags.SingleTop);

            StartActivity(intent);
        }
    }
}
