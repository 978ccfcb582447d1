/*
 * Maps each score type to the name of a status icon drawable for a binding.
 */
using System;
using RENSARIX.Common;
using RENSARIX.Common.Models;
using MvvmCross.Platform.Converters;

namespace RENSARIX.Droid.Converters
{
    public class ScoreTypeToIconValueConverter : IMvxValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The icon names do not follow the enum names: Low maps to the extreme icon, Elevated
            // to the risk icon and Moderate to the exposed icon.
            switch ((ScoreType)value)
            {
                case ScoreType.Elevated:
                    return "icon_status_risk";
                case ScoreType.Fair:
                    return "icon_status_fair";
                case ScoreType.Low:
                    return "icon_status_extreme";
                case ScoreType.Moderate:
                    return "icon_status_exposed";
                case ScoreType.Best:
                    return "icon_status_ace";
                // Any other score type gives null, so the binding receives no icon name.
                default:
                    return null;
            }

        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
