/*
 * Runs the main dashboard screen. A ViewPager gets its pages from FragmentsAdapter, built from the
 * dashboard view model, and a TabLayout holds five custom tabs at the positions given by the *_TAB
 * constants. Picking a tab sets the title and writes the position to the view model, and the view
 * model's SelectedTab is bound back into this activity's SelectedTab property. A messenger
 * subscription keeps the unread count on the notifications tab current. GCM registration is
 * started on create, and Back sends the user to the home screen rather than closing the activity.
 */
using System;
using System.Linq;
using System.Text;
using Android.App;
using Android.Content.PM;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using MvvmCross.Droid.Shared.Attributes;
using MvvmCross.Droid.Support.V7.AppCompat;
using MvvmCross.Core.ViewModels;
using MvvmCross.Binding.BindingContext;
using RENSARIX.Core.ViewModels;
using Android.Support.V4.View;
using Android.Support.V4.App;
using MvvmCross.Droid.FullFragging.Fragments;
using Android.Support.Design.Widget;
using Eltalia.MvvmCross.Plugins.Localization;
using Android.Support.V7.Widget;
using MvvmCross.Platform;
using MvvmCross.Plugins.Messenger;
using Com.Readystatesoftware.Viewbadger;
using MvvmCross.Droid.FullFragging.Presenters;
using RENSARIX.Droid.Fragments;
using Android.Support.V7.App;
using RENSARIX.Repository.Notifications;

namespace RENSARIX.Droid
{
    [Activity(Label = "RENSARIX2", Theme = "@style/RENSARIXTheme", ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleTask)]
    public class DashboardView : BaseView
    {
        /// <summary>
        /// These are the indexes passed to AddTab in CreateTabs and matched in UpdateTitle, so they
        /// must stay 0 to 4 in the order the tabs are added.
        /// </summary>
        const int HOME_TAB = 0;
        const int RESOURCES_TAB = 1;
        const int CONTACT_US_TAB = 2;
        const int NOTIFICATIONS_TAB = 3;
        const int CASE_LOG_TAB = 4;

        private MvxSubscriptionToken _notificationsUpdateMessageToken;

        PagerAdapter mAdapter;
        ViewPager mViewPager;
        TextView mTitle;
        View tabNotif;
        BadgeView badger;
        /// <summary>
        /// Acts only when the value changes. Moving from 4 to 0 hides the banner and publishes
        /// RedrawUserScoreMessage, while setting 0 again does nothing.
        /// </summary>
        public int SelectedTab { get { return _selectedTab; }
            set { 

                if (_selectedTab != value)
                {
                    _selectedTab = value;
                    mBanner.Hide();

                    if (value == HOME_TAB)
                    {
                        Mvx.Resolve<IMvxMessenger>().Publish(new RedrawUserScoreMessage(new object()));
                    }
                }
            }
        }
        
        private int _selectedTab;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Both OnCreate overloads start GCM registration, so whichever one Android calls still
            // registers.
            registerGCM();

            OverridePendingTransition(Resource.Animation.stay, Resource.Animation.slide_out_right);

            SetContentView(Resource.Layout.DashboardView);

            var toolbar = FindViewById(Resource.Id.toolbar) as Android.Support.V7.Widget.Toolbar;
            SetSupportActionBar(toolbar);
            SupportActionBar.SetDisplayShowTitleEnabled(false);
            mTitle = FindViewById(Resource.Id.title) as TextView;

            mViewPager = FindViewById(Resource.Id.pager) as ViewPager;

            // The platform FragmentManager is passed because FragmentsAdapter derives from the V13
            // FragmentStatePagerAdapter. OffscreenPageLimit 1 keeps one page on each side of the
            // current page alive.
            mAdapter = new FragmentsAdapter((DashboardViewModel)ViewModel, FragmentManager);
            mViewPager.OffscreenPageLimit = 1;
            mViewPager.Adapter = mAdapter;

            CreateTabs();

            var set = this.CreateBindingSet<DashboardView, DashboardViewModel>();
            // This binding carries the view model's SelectedTab into the property setter above.
            set.Bind(this).For(v => v.SelectedTab).To(vm => vm.SelectedTab);
            set.Apply();

            // The token is stored in a field because MvvmCross messenger subscriptions are weak by
            // default and would otherwise be dropped. The callback runs on the main thread.
            _notificationsUpdateMessageToken = Mvx.Resolve<IMvxMessenger>().SubscribeOnMainThread<NotificationRefreshMessage>((notification) =>
            {
                UpdateBadgeCount();
            });
        }

        public override void OnCreate(Bundle savedInstanceState, PersistableBundle persistentState)
        {
            base.OnCreate(savedInstanceState, persistentState);
            registerGCM();
        }

        /// <summary>
        /// Starts RegistrationIntentService only when Play Services are available. The error text
        /// and code are read and then ignored.
        /// </summary>
        private void registerGCM()
        {
            string errorString;
            int errorCode;
            if (GCMUtils.IsPlayServicesAvailable(out errorString, out errorCode))
            {
                // Start IntentService to register this application with GCM.
                var intent = new Intent(this, typeof(RegistrationIntentService));
                StartService(intent);
            }
        }

        /// <summary>
        /// The base method is not called. The activity is not finished; a new home-screen task is
        /// brought forward and this SingleTask activity stays alive.
        /// </summary>
        public override void OnBackPressed()
        {
            var intent = new Intent(Intent.ActionMain);
            intent.AddCategory(Intent.CategoryHome);
            intent.SetFlags(ActivityFlags.NewTask);
            StartActivity(intent);
        }

        /// <summary>
        /// Throws if the view model does not implement ITabContainerViewModel. The selected index
        /// is read before any tab is added, because the TabSelected handler is not attached yet.
        /// </summary>
        void CreateTabs()
        {
            var viewModel = ViewModel as ITabContainerViewModel;

            if (viewModel == null)
            {
                throw new InvalidOperationException("ViewModel must conform to ITabContainerViewModel");
            }

            var index = viewModel.SelectedTab;

            var tabLayout = FindViewById(Resource.Id.sliding_tabs) as TabLayout;

            tabLayout.AddTab(tabLayout.NewTab().SetCustomView(InflateTab(Resource.Drawable.ic_home_white_36dp, Localization.GetString(StringKey.app_tabname_home))), HOME_TAB);
            tabLayout.AddTab(tabLayout.NewTab().SetCustomView(InflateTab(Resource.Drawable.ic_folder_white_36dp, Localization.GetString(StringKey.app_tabname_resources))), RESOURCES_TAB);
            tabLayout.AddTab(tabLayout.NewTab().SetCustomView(InflateTab(Resource.Drawable.ic_email_white_36dp, Localization.GetString(StringKey.app_tabname_contact_us))), CONTACT_US_TAB);
            // The notifications tab is inflated separately so that the BadgeView can attach to its
            // badgeFrame. UpdateBadgeCount later writes to that badge.
            tabNotif = InflateTab(Resource.Drawable.ic_notifications_white_36dp, Localization.GetString(StringKey.app_tabname_notifications));
            var frame = tabNotif.FindViewById<LinearLayout>(Resource.Id.badgeFrame);
            badger = new BadgeView(this, frame);
            tabLayout.AddTab(tabLayout.NewTab().SetCustomView(tabNotif), NOTIFICATIONS_TAB);
            tabLayout.AddTab(tabLayout.NewTab().SetCustomView(InflateTab(Resource.Drawable.ic_case_white_36dp, Localization.GetString(StringKey.app_tabname_case_log))), CASE_LOG_TAB);

            tabLayout.TabSelected += (sender, e) => {
                UpdateTitle(e.Tab.Position);
            };

            // A TabLayout already selects the first tab it adds, so selecting index 0 here does
            // not raise TabSelected. The direct UpdateTitle call below covers that case.
            tabLayout.GetTabAt(index).Select();

            UpdateTitle(viewModel.SelectedTab);
        }

        View InflateTab(int iconRes, string titleText)
        {
            // Builds one tab from the tabbarItem layout and sets its icon and localized label.
            View customTab = this.LayoutInflater.Inflate(Resource.Layout.tabbarItem, null);
            var frame = customTab.FindViewById<LinearLayout>(Resource.Id.badgeFrame);
            var icon = customTab.FindViewById<ImageView>(Resource.Id.icon);
            icon.SetImageResource(iconRes);
            var title = customTab.FindViewById<TextView>(Resource.Id.title);
            title.Text = titleText;

            return customTab;
        }

        /// <summary>
        /// Does nothing until CreateTabs has created the badge. On the UI thread it awaits the
        /// new-notification count and sets the text; a count of 3 shows "3", and 0 hides the badge.
        /// </summary>
        private void UpdateBadgeCount()
        {
            if (badger != null)
            {
                RunOnUiThread(async () =>
                {
                    var count = await Mvx.Resolve<INotificationsRepository>().GetNewNotificationsCount();

                    badger.Text = count.ToString();
                    if(count > 0)
                    {
                        badger.Show(true);
                    }
                    else
                    {
                        badger.Hide(true);
                    }
                });
            }
        }

        /// <summary>
        /// Writes the position back to the view model. The home tab uses a separate title key, the
        /// other tabs reuse their tab-name key, and positions outside 0 to 4 leave the title
        /// unchanged.
        /// </summary>
        void UpdateTitle(int position)
        {
            ((ITabContainerViewModel)ViewModel).SelectedTab = position;

            switch (position)
            {
                case HOME_TAB:
                    mTitle.Text = Localization.GetString(StringKey.app_title_home);
                    break;

                case RESOURCES_TAB:
                    mTitle.Text = Localization.GetString(StringKey.app_tabname_resources);
                    break;

                case CONTACT_US_TAB:
                    mTitle.Text = Localization.GetString(StringKey.app_tabname_contact_us);
                    break;

                case NOTIFICATIONS_TAB:
                    mTitle.Text = Localization.GetString(StringKey.app_tabname_notifications);
                    break;

                case CASE_LOG_TAB:
                    mTitle.Text = Localization.GetString(StringKey.app_tabname_case_log);
                    break;

            }
        }
    }
}
