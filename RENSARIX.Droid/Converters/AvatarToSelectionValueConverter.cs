/*
 * Shows a view when the bound bool is true, and otherwise collapses it with Gone so it takes no
 * layout space. Binding back is not supported.
 */
using Android.Graphics;
using Android.Support.V4.Content;
using Android.Views;
using MvvmCross.Platform.Converters;
using System;
using System.Globalization;

namespace RENSARIX.Droid.Converters
{
    public class AvatarToSelectionValueConverter : IMvxValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (bool)value ? ViewStates.Visible : ViewStates.Gone;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
