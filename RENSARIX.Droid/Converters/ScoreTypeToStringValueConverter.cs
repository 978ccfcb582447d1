/*
 * Converts a score type to its display name through ScoreType_Icons.GetName. Binding back is not
 * supported.
 */
using System;
using RENSARIX.Common;

namespace RENSARIX.Droid.Converters
{
    public class ScoreTypeToStringValueConverter : MvvmCross.Platform.Converters.IMvxValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return ScoreType_Icons.GetName((RENSARIX.Common.Models.ScoreType)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
