/*
 * Shows the actions for one case log category, with a checkbox, input and date cell for each
 * action. OnCreate swaps in a categories adapter built with the view model's input and check
 * commands and with this activity's own date command. A date click opens a DatePickerFragment; the
 * chosen date is written to the row and then passed to the view model's DateChangedCommand. The
 * submit button opens the phone chooser from BaseCaseLogView. CloseContext sends the user back to
 * the dashboard.
 */
using System;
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
    [Activity(Label = "CaseLogActionsView", Theme = "@style/RENSARIXTheme", LaunchMode = LaunchMode.Multiple, ScreenOrientation = ScreenOrientation.Portrait)]
    public class CaseLogActionsView : BaseCaseLogView, ICloseContext
    {
        SmgRecyclerView mRecyclerView;
        protected MvxSubscriptionToken _alertToken;

        /// <summary>
        /// Shorthand that casts ViewModel again on each access.
        /// </summary>
        CaseLogActionsViewModel _vm => (CaseLogActionsViewModel)ViewModel;
        

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.activity_case_log_actions);

            FindViewById(Resource.Id.closeButton).Click += delegate {
                Finish();
                OverridePendingTransition(Resource.Animation.ox_abc_fade_out, Resource.Animation.ox_abc_slide_in_bottom);
            };

            mRecyclerView = this.FindViewById(Resource.Id.recyclerView) as SmgRecyclerView;

            // The date command comes from the activity rather than the view model, because showing
            // a picker needs a FragmentManager.
            mRecyclerView.Adapter = new RENSARIXCaseLogCategoriesRecyclerAdapter(((RecyclerAdapter)mRecyclerView.Adapter).BindingContext, ((CaseLogActionsViewModel)ViewModel).InputValueChangedCommand, ((CaseLogActionsViewModel)ViewModel).CheckedChangedCommand, DateClickedCommand);

            FindViewById<ImageButton>(Resource.Id.btn_submit).Click += delegate {
                HandelPhoneCall(_vm.PhoneNumberMap);
            };
        }
        MvxCommand<ActionTableRow<CaseLogAction>> _dateClickedCommand;
        /// <summary>
        /// Created lazily on first access and then reused, so every view holder receives the same
        /// command instance.
        /// </summary>
        public MvxCommand<ActionTableRow<CaseLogAction>> DateClickedCommand
        {
            get
            {
                return _dateClickedCommand ?? (_dateClickedCommand = new MvxCommand<ActionTableRow<CaseLogAction>>(HandleDateChangedCommand));
            }
        }      

        private void HandleDateChangedCommand(ActionTableRow<CaseLogAction> obj)
        {
            DatePickerFragment frag = new DatePickerFragment(delegate (DateTime time)
            {
                // The row's Date is set before the view model command runs, so the command sees
                // the new value.
                obj.Date = time;

                ((CaseLogActionsViewModel)ViewModel).DateChangedCommand?.Execute(obj);
            });
            // Uses the platform FragmentManager, which matches DatePickerFragment deriving from
            // Android.App.DialogFragment.
            frag.Show(FragmentManager, "DATE");
        }
        public void CloseContext()
        {
            Intent intent = new Intent(this, typeof(DashboardView));
            // ClearTop removes any activities above an existing DashboardView, and SingleTop
            // reuses that instance instead of creating a new one.
            intent.AddFlags(ActivityFlags.ClearTop | ActivityFlags.SingleTop);
            StartActivity(intent);
        }
    }
}
