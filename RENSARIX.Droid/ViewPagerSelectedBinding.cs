/*
 * A two-way "SelectedView" binding on a ViewPager. When a page is selected, its position is
 * reported back to the source. A bound value sets CurrentItem.
 */
using System;
using Android.Support.V7.Widget;
using MvvmCross.Binding;
using MvvmCross.Binding.Droid.Target;
using Android.Support.V4.View;

namespace RENSARIX.Droid
{
    public class ViewPagerSelectedBinding : MvxAndroidTargetBinding
    {
        public static string BindingName = "SelectedView";
        private readonly ViewPager _view;

        public ViewPagerSelectedBinding(ViewPager target) : base(target)
        {
            _view = target;
            // The event is subscribed here and removed in Dispose, so the pager stops calling into
            // the binding once it is disposed.
            _view.PageSelected += ViewOnPageSelected;
        }

        private void ViewOnPageSelected(object sender, ViewPager.PageSelectedEventArgs e)
        {
            FireValueChanged(e.Position);
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing)
                _view.PageSelected -= ViewOnPageSelected;
            base.Dispose(isDisposing);
        }

        public ViewPager View
        {
            get { return Target as ViewPager; }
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
            // No range check is done here; ViewPager clamps CurrentItem to its adapter's page
            // range. Changing the page raises PageSelected, which reports the position back to the
            // source.
            View.CurrentItem = (int)value;
        }

        protected override void SetValueImpl(object target, object value)
        {
            var view = target as ViewPager;
            // Targets that are not a ViewPager are skipped.
            if(view != null) 
                view.CurrentItem = (int)value;
        }
    }
}
