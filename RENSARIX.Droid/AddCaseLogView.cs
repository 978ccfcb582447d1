/*
 * Builds the screen for adding a case log entry: a main list, a search bar, and a second list for
 * search results, each list bound through a table adapter. OnCreate inflates the layout and wires
 * the buttons. It then replaces the adapter that each SmgRecyclerView already holds with a custom
 * one, reusing that adapter's binding context so existing bindings keep working. Search-bar focus
 * is copied into the view model's SearchBarFocused. The cancel path hides the keyboard and clears
 * focus before running the view model's cancel command.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Droid.Views;

using RENSARIX.Common;
using RENSARIX.Core;
using RENSARIX.Core.ViewModels;
using MvvmCross.Platform.Droid.Views;
using Android.Provider;
using Eltalia.MvvmCross.Tables;
using Eltalia.MvvmCross.Plugins.Localization;
using MvvmCross.Platform.Core;
using MvvmCross.Core.ViewModels;
using Android.Support.V7.Widget;
using Eltalia.MvvmCross.Tables.Droid;

namespace RENSARIX.Droid
{
    [Activity(Label = "CommonContactsView", Theme = "@style/RENSARIXTheme", LaunchMode = LaunchMode.Multiple, ScreenOrientation = ScreenOrientation.Portrait)]
    public class AddCaseLogView : BaseView<AddCaseLogViewModel>
    {
        SmgRecyclerView mRecyclerView;
        SmgRecyclerView searchRecyclerView;
        EditText searchBar;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Plays the opening animation pair; the close button plays the matching reverse pair
            // when the screen finishes.
            OverridePendingTransition(Resource.Animation.ox_abc_fade_in, Resource.Animation.ox_abc_slide_out_bottom);

            // The layout must be set before any FindViewById call below, or those lookups return
            // null.
            SetContentView(Resource.Layout.activity_new_care_log);
            // Keeps the soft keyboard hidden on entry, even though the search bar is an EditText.
            this.Window.SetSoftInputMode(SoftInput.StateAlwaysHidden);
            FindViewById<Button>(Resource.Id.btn_cancel_log).Click += CancelButtonClick;

            searchBar = FindViewById<EditText>(Resource.Id.et_search);
            // The hint is copied once at creation and is not bound, so a later change to
            // SearchPlaceholderText does not reach the bar.
            searchBar.Hint = ViewModel.SearchPlaceholderText;
            searchBar.FocusChange += SearchBarFocusChange;

            FindViewById(Resource.Id.closeButton).Click += delegate {
                Finish();
                OverridePendingTransition(Resource.Animation.ox_abc_fade_out, Resource.Animation.ox_abc_slide_in_bottom);
            };

            mRecyclerView = this.FindViewById(Resource.Id.recyclerView) as SmgRecyclerView;
            // The cast requires the layout to have already attached a RecyclerAdapter; only its
            // BindingContext is carried over into the replacement.
            mRecyclerView.Adapter = new RENSARIXAddCaseLogRecyclerAdaper(((RecyclerAdapter)mRecyclerView.Adapter).BindingContext);

            searchRecyclerView = FindViewById(Resource.Id.searchRecyclerView) as SmgRecyclerView;
            searchRecyclerView.Adapter = new RENSARIXAddCaseLogSearchResultsAdaper(((RecyclerAdapter)searchRecyclerView.Adapter).BindingContext);
        }

        private void CancelButtonClick(object sender, EventArgs e)
        {
            // The keyboard belongs to whichever view holds focus, so its window token is needed to
            // dismiss it; with nothing focused, no keyboard is hidden.
            View view = this.CurrentFocus;
    
            if (view != null) {
                InputMethodManager inputManager = (InputMethodManager) GetSystemService("input_method");
                inputManager.HideSoftInputFromWindow(view.WindowToken, HideSoftInputFlags.None);
            }
            // If the bar had focus, clearing it raises FocusChange, so SearchBarFocused becomes
            // false before the cancel command runs.
            searchBar.ClearFocus();
            ViewModel.CancelSelectedCommand.Execute();
        }

        /// <summary>
        /// Mirrors the search bar's focus into the view model on every gain and loss of focus.
        /// </summary>
        private void SearchBarFocusChange(object sender, View.FocusChangeEventArgs e)
        {
            ViewModel.SearchBarFocused = e.HasFocus;
        }
    }

    /// <summary>
    /// Chooses layouts for the main list by row type: category rows get category_cell, text rows
    /// get add_guest_line, and any other row returns 0.
    /// </summary>
    public class RENSARIXAddCaseLogRecyclerAdaper : RecyclerAdapter
    {
        public RENSARIXAddCaseLogRecyclerAdaper(IMvxAndroidBindingContext bindingContext) :
        base(bindingContext)
        {

        }

        public override int GetTableItemViewType(ITableSection section, int innerPosition)
        {
            var item = section.Rows.ElementAt(innerPosition);

            if (item.TypeIdentifier == TableRowType.CategoryRow)
            {
                return Resource.Layout.category_cell;
            }
            if(item.TypeIdentifier == TableRowType.TextRow)
            {
                return Resource.Layout.add_guest_line;
            }

            return 0;
        }

        public override object GetTableSectionItem(ITableSection section, int innerPosition)
        {
            var item = section.Rows.ElementAt(innerPosition);
            // Text rows are wrapped as a SeamString around their string Model; every other row is
            // handed to the binding unchanged.
            if (item.TypeIdentifier == TableRowType.TextRow)
            {
                var textItem = item as ITableModelRow<string>;
                return new SeamString<string>(textItem.Model);
            }
            return section.Rows.ElementAt(innerPosition);
        }
    }

    /// <summary>
    /// Search results use the single layout view_content_row for every row, and bind each row
    /// object as it is.
    /// </summary>
    public class RENSARIXAddCaseLogSearchResultsAdaper : RecyclerAdapter
    {
        public RENSARIXAddCaseLogSearchResultsAdaper(IMvxAndroidBindingContext bindingContext) :
        base(bindingContext)
        {

        }

        public override int GetTableItemViewType(ITableSection section, int innerPosition)
        {
            return Resource.Layout.view_content_row;
        }

        public override object GetTableSectionItem(ITableSection section, int innerPosition)
        {
            return section.Rows.ElementAt(innerPosition);
        }
    }
}
