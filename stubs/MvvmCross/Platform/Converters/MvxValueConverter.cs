// A small stand-in for MvvmCross written for this project: value converters (used by bindings on the platform side).

using System;
using System.Globalization;

namespace MvvmCross.Platform.Converters
{
    public interface IMvxValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
    }

    /// <summary>Sentinel returned by a converter that could not convert its value.</summary>
    public static class MvxBindingConstant
    {
        public static readonly object UnsetValue = new object();
    }

    /// <summary>
    /// Typed converter. The public Convert checks the value's type, calls the typed Convert, and
    /// returns MvxBindingConstant.UnsetValue if the value has the wrong type or the conversion throws.
    /// </summary>
    public abstract class MvxValueConverter<TFrom, TTo> : IMvxValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            TFrom typed;
            if (value is TFrom)
            {
                typed = (TFrom)value;
            }
            else if (value == null && (!typeof(TFrom).IsValueType || Nullable.GetUnderlyingType(typeof(TFrom)) != null))
            {
                typed = default(TFrom);
            }
            else
            {
                return MvxBindingConstant.UnsetValue;
            }

            try
            {
                return Convert(typed, targetType, parameter, culture);
            }
            catch (Exception)
            {
                return MvxBindingConstant.UnsetValue;
            }
        }

        protected virtual TTo Convert(TFrom value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
