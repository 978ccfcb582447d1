/*
 * Shows the victim quiz list: slides in, sets the localized header, wires the back control to
 * close with a slide-down exit and puts the victim quiz adapter on the list.
 */
using Android.App;
using Android.OS;
using Android.Widget;
using RENSARIX.Core.ViewModels;
using RENSARIX.Common.Models;
using Android.Support.V7.Widget;
using RENSARIX.Core;
using Eltalia.MvvmCross.Tables;
using Eltalia.MvvmCross.Tables.Droid;
using Android.Views;

namespace RENSARIX.Droid
{
    [Activity(Label = "VictimQuizView"
		, Theme = "@style/RENSARIXTheme"
		, LaunchMode = Android.Content.PM.LaunchMode.Multiple
		, ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
	public class VictimQuizView : BaseView
    {
		SmgRecyclerView mRecyclerView;
		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			OverridePendingTransition(Resource.Animation.slide_in_up, Resource.Animation.hold);
			SetContentView(Resource.Layout.VictimQuizView);

			(FindViewById(Resource.Id.NavHeader) as TextView).Text = Eltalia.MvvmCross.Plugins.Localization
			                                                              .Localization.GetString(StringKey.AppVictimQuizTitle);
			// The exit transition is overridden right after Finish so that it applies to this
			// activity closing.
			FindViewById(Resource.Id.NavBack).Click += (sender, e) => 
			{
				Finish();
				OverridePendingTransition(Android.Resource.Animation.FadeIn, Resource.Animation.slide_out_down);
			};
			mRecyclerView = FindViewById(Resource.Id.VictimQuizAdapter) as SmgRecyclerView;

			// Reuses the binding context of the adapter the layout created, so the new adapter
			// stays bound to the view model.
			mRecyclerView.Adapter = new RENSARIXVictimQuizRecyclerAdapter(mRecyclerView.Adapter.BindingContext);



		}
    }
}
