/*
 * Inverts a bool into a visibility: true hides the view with Gone, and false shows it. The value
 * must be a boxed bool.
 */
using Android.App;
using Android.Views;
using System;
using System.Globalization;

namespace RENSARIX.Droid.Converters
{
    public class SourceToVisibilityValueConverter : MvvmCross.Platform.Converters.IMvxValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (bool)value ? ViewStates.Gone : ViewStates.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
