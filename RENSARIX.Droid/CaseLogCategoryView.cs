/*
 * Shows the case log categories list and offers the same submit-to-call dialog as the actions
 * screen. Unlike CaseLogActionsView, it builds the categories adapter with all three commands
 * null. Each view holder setter skips wiring when given null, so the checkbox, input and date
 * widgets raise no commands here. The phone numbers come from
 * CaseLogCategoryViewModel.PhoneNumberMap, read when submit is tapped.
 */
using RENSARIX.Common;
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Droid.Views;
using RENSARIX.Core;
using RENSARIX.Core.ViewModels;
using MvvmCross.Platform.Droid.Views;
using Android.Provider;
using Eltalia.MvvmCross.Tables;
using Eltalia.MvvmCross.Plugins.Localization;
using MvvmCross.Platform.Core;
using MvvmCross.Core.ViewModels;
using RENSARIX.Common.Models;
using Android.Net;
using Android.Telephony;
using Android.Content;
using Android.Content.PM;
using Android.Gms.Gcm;
using Java.IO;
using Android.Util;
using Android.Support.Design.Widget;
using Android.Text;
using Android.Gms.Common;
using Android.Graphics;
using MvvmCross.Binding.Droid.Views;
using Eltalia.MvvmCross.Tables.Droid;
using MvvmCross.Plugins.Messenger;
using Eltalia.MvvmCross.Plugins.Alerts;

namespace RENSARIX.Droid
{
    [Activity(Label = "CaseLogCategoryView", Theme = "@style/RENSARIXTheme", LaunchMode = LaunchMode.Multiple, ScreenOrientation = ScreenOrientation.Portrait)]
    public class CaseLogCategoryView : BaseCaseLogView
    {
        protected MvxSubscriptionToken _alertToken;

        SmgRecyclerView mRecyclerView;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // Must come before FindViewById so the close button, list and submit button can be
            // found.
            SetContentView(Resource.Layout.activity_case_log_action);

            FindViewById(Resource.Id.closeButton).Click += delegate {
                Finish();
                OverridePendingTransition(Resource.Animation.ox_abc_fade_out, Resource.Animation.ox_abc_slide_in_bottom);
            };

            mRecyclerView = this.FindViewById(Resource.Id.recyclerView) as SmgRecyclerView;

            // The nulls leave the Check, InputChanged and DateClick setters of
            // CaseLogItemViewHolder with nothing to wire.
            mRecyclerView.Adapter = new RENSARIXCaseLogCategoriesRecyclerAdapter(((RecyclerAdapter)mRecyclerView.Adapter).BindingContext, null, null, null);

            FindViewById<ImageButton>(Resource.Id.btn_submit).Click += delegate {
                // The cast assumes this activity is always shown with a CaseLogCategoryViewModel.
                HandelPhoneCall(((CaseLogCategoryViewModel)ViewModel).PhoneNumberMap);
            };
        }
    }
}
