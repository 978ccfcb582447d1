/*
 * A one-way MvvmCross target binding that pushes a bound value into an SmgRecyclerView as its
 * adapter through SetAdapter.
 */
using System;
using Android.Support.V7.Widget;
using MvvmCross.Binding;
using MvvmCross.Binding.Droid.Target;
using Eltalia.MvvmCross.Tables.Droid;

namespace RENSARIX.Droid
{
    public class RecyclerAdapterBinding : MvxAndroidTargetBinding
    {
        /// <summary>
        /// The binding property name under which this binding is meant to be found.
        /// </summary>
        public static string BindingName = "Adapter";

        public RecyclerAdapterBinding(SmgRecyclerView target) : base(target)
        {
        }

        public SmgRecyclerView View
        {
            get { return Target as SmgRecyclerView; }
        }

        public override MvxBindingMode DefaultMode
        {
            get { return MvxBindingMode.OneWay; }
        }

        public override Type TargetType
        {
            get { return typeof(RecyclerView.Adapter); }
        }

        public override void SetValue(object value)
        {
            // A value that is not a RecyclerView.Adapter becomes null through the as-cast, and
            // that null is passed to SetAdapter.
            View.SetAdapter(value as RecyclerView.Adapter);
        }

        protected override void SetValueImpl(object target, object value)
        {
            var view = target as SmgRecyclerView;
            // The target is checked first, so a target that is not an SmgRecyclerView is ignored.
            if (view != null)
                view.SetAdapter(value as RecyclerView.Adapter);
        }
    }
}
