/*
 * A two-way "SelectedTab" binding on a TabLayout. When the user selects a tab, its position is
 * reported back to the source. When the source sends a value, the tab at that index is selected if
 * it exists.
 */
using System;
using Android.Support.V7.Widget;
using MvvmCross.Binding;
using MvvmCross.Binding.Droid.Target;
using Android.Support.Design.Widget;

namespace RENSARIX.Droid
{
    public class TabSelectedBinding : MvxAndroidTargetBinding
    {
        public static string BindingName = "SelectedTab";

        private readonly TabLayout _view;

        public TabSelectedBinding(TabLayout target) : base(target)
        {
            _view = target;
            // The event is subscribed in the constructor and removed in Dispose, so the layout
            // does not keep calling into a disposed binding.
            _view.TabSelected += ViewOnTabSelected;
        }

        private void ViewOnTabSelected(object sender, TabLayout.TabSelectedEventArgs e)
        {
            // The tab position, counted from 0, is what is sent back to the bound source.
            FireValueChanged(e.Tab.Position);
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing)
                _view.TabSelected -= ViewOnTabSelected;
            base.Dispose(isDisposing);
        }

        public TabLayout View
        {
            get { return Target as TabLayout; }
        }

        public override MvxBindingMode DefaultMode
        {
            get { return MvxBindingMode.TwoWay; }
        }

        public override Type TargetType
        {
            get { return typeof(int); }
        }

        public override void SetValue(object value)
        {
            // Values at or past TabCount are ignored; with five tabs, 5 does nothing. Selecting a
            // different tab raises TabSelected, which sends the same position back through
            // ViewOnTabSelected.
            if (View.TabCount > (int)value) View.GetTabAt((int)value).Select();
        }

        protected override void SetValueImpl(object target, object value)
        {
            var view = target as TabLayout;
            // Same rule as SetValue, but it also checks that the target really is a TabLayout.
            if (view != null && view.TabCount > (int)value)
                view.GetTabAt((int)value).Select();
        }
    }
}
