/*
 * One-way custom binding that writes a bound value into a support Toolbar's title under the name
 * "Title", which Setup registers for Toolbar views.
 */
using Android.Support.V7.Widget;
using MvvmCross.Binding;
using MvvmCross.Binding.Droid.Target;
using System;

namespace RENSARIX.Droid
{
    public class ToolbarTitleBinding : MvxAndroidTargetBinding
    {
        public static String BindingName = "Title";

        public ToolbarTitleBinding(Toolbar target)
            : base(target)
        {
        }

        public Toolbar View { get { return Target as Toolbar; } }

        public override MvxBindingMode DefaultMode { get { return MvxBindingMode.OneWay; } }

        public override Type TargetType { get { return typeof(String); } }

        public override void SetValue(object value)
        {
            // A value that is not a string becomes a null title.
            this.View.Title = value as String;
        }

        protected override void SetValueImpl(object target, object value)
        {
            var v = target as Toolbar;
            // This path first checks that the target is a Toolbar and does nothing when it is not.
            if (v != null)
                v.Title = value as String;
        }

    }
}
