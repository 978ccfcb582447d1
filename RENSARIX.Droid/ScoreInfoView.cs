/*
 * Translucent screen showing score info in a list. The toolbar serves as action bar with its
 * built-in title hidden, and the localized NavHeader shows the title instead. The menu's done item
 * runs the view model's close command, and CleanView drops the list reference.
 */
using Android.App;
using Android.OS;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using RENSARIX.Core;
using RENSARIX.Core.ViewModels;
using Eltalia.MvvmCross.Plugins.Localization;
using Eltalia.MvvmCross.Tables.Droid;

namespace RENSARIX.Droid
{
    [Activity(Label = "ScoreInfoView"
		, Theme = "@style/RENSARIXTheme.Translucent"
		, LaunchMode = Android.Content.PM.LaunchMode.Multiple
		, ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
	public class ScoreInfoView : BaseView
    {
        SmgRecyclerViewEx mRecyclerView;
		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			SetContentView(Resource.Layout.ScoreInfoView);

			var toolbar = FindViewById(Resource.Id.AppToolbar) as Android.Support.V7.Widget.Toolbar;
			SetSupportActionBar(toolbar);
			// The built-in title is hidden so it does not repeat the NavHeader text set next.
			SupportActionBar.SetDisplayShowTitleEnabled(false);
			(FindViewById(Resource.Id.NavHeader) as TextView).Text = Localization.GetString(StringKey.ScoreInfoTitle);


            mRecyclerView = FindViewById(Resource.Id.ScoreAdapter) as SmgRecyclerViewEx;

            // The layout's adapter only supplies the binding context for the score info adapter
            // that replaces it.
            mRecyclerView.Adapter = new RENSARIXScoreInfoRecyclerAdapter(mRecyclerView.Adapter.BindingContext);
		}

		public override bool OnCreateOptionsMenu(IMenu menu)
		{
			MenuInflater.Inflate(Resource.Menu.QuestionMenu, menu);
			return base.OnCreateOptionsMenu(menu);
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
            // Only the done item is handled here. Every item, done included, still goes on to the
            // base handler.
            if (item.ItemId == Resource.Id.menu_item_done)
			{
			    ((ScoreInfoViewModel)ViewModel).CloseScoreInfoCommand.Execute();
			}

			return base.OnOptionsItemSelected(item);
		}

        protected override void CleanView()
        {
            mRecyclerView = null;

            base.CleanView();
        }         
	}
}
