/*
 * Shows a single notification: it slides in, shows the localized header, wires the back control
 * and puts the notification adapter on the list.
 */
using Android.App;
using Android.OS;
using Android.Support.V4.View;
using Android.Widget;
using RENSARIX.Core;
using RENSARIX.Core.ViewModels;
using Eltalia.MvvmCross.Plugins.Localization;
using Eltalia.MvvmCross.Tables.Droid;

namespace RENSARIX.Droid
{
    [Activity(Theme = "@style/RENSARIXTheme", LaunchMode = Android.Content.PM.LaunchMode.SingleTop, ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class NotificationSingleView : BaseView<NotificationSingleViewModel>
    {
        SmgRecyclerView mRecyclerView;
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);


            OverridePendingTransition(Resource.Animation.slide_in_up, Resource.Animation.hold);
            SetContentView(Resource.Layout.NotificationSingleView);

            (FindViewById(Resource.Id.NavHeader) as TextView).Text = Localization.GetString(StringKey.Notification);

            // Finish comes first, and the exit transition is overridden right after it so this
            // screen slides down while the previous one fades in.
            FindViewById(Resource.Id.NavBack).Click += (sender, e) => 
            { 
				Finish();
				OverridePendingTransition(Android.Resource.Animation.FadeIn, Resource.Animation.slide_out_down);
			};

            mRecyclerView = FindViewById(Resource.Id.PageAdapter) as SmgRecyclerView;
            // The adapter the layout created only supplies its binding context, so the replacement
            // adapter stays bound to the same view model.
            mRecyclerView.Adapter = new RENSARIXNotificationSingleRecyclerAdapter(mRecyclerView.Adapter.BindingContext);

        }
    }
}
