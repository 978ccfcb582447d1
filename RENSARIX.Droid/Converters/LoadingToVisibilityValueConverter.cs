/*
 * Maps a bool to a visibility: the view is visible when the value equals the bool parameter, and
 * gone otherwise.
 */
using Android.App;
using Android.Views;
using RENSARIX.Common.Models;
using MvvmCross.Platform.Converters;
using System;
using System.Globalization;

namespace RENSARIX.Droid.Converters
{
    public class LoadingToVisibilityValueConverter : IMvxValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // This works like value == parameter: true/true and false/false give Visible, while
            // mixed pairs give Gone. Both arguments must be boxed bools.
            var loading = ((bool)parameter && (bool)value) || (!(bool)parameter && !(bool)value);

            return loading ? ViewStates.Visible : ViewStates.Gone;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
