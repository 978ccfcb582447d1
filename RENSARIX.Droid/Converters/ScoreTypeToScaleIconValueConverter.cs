/*
 * Turns a score type into an icon name through ScoreType_Icons.GetIconName, passing the bool
 * binding parameter as its enabled flag. Binding back is not supported.
 */
using RENSARIX.Common;
using System;

namespace RENSARIX.Droid.Converters
{
    public class ScoreTypeToScaleIconValueConverter : MvvmCross.Platform.Converters.IMvxValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool enabled = ((bool)parameter);
            return ScoreType_Icons.GetIconName((RENSARIX.Common.Models.ScoreType)value, enabled);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
