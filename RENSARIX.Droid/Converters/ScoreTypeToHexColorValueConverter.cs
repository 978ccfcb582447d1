/*
 * Returns a ColorDrawable filled with the status colour resource for a score type, not a hex
 * string. The colour is resolved against the application context, so no activity is needed.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.Content;
using RENSARIX.Common.Models;
using MvvmCross.Platform.Converters;
using System;

namespace RENSARIX.Droid.Converters
{
    public class ScoreTypeToHexColorValueConverter : IMvxValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The colours pair with the icons of ScoreTypeToIconValueConverter: Elevated uses
            // status_risk, Low status_extreme and Moderate status_exposed, while Fair and Best use
            // their own colours.
            switch ((ScoreType)value)
            {
                case ScoreType.Elevated:
                    // ContextCompat.GetColor returns a packed ARGB int, which the Color
                    // constructor unpacks. A new drawable is created on every call.
                    return new ColorDrawable(new Color(ContextCompat.GetColor(global::Android.App.Application.Context, Resource.Color.status_risk)));
                case ScoreType.Fair:
                    return new ColorDrawable(new Color(ContextCompat.GetColor(global::Android.App.Application.Context, Resource.Color.status_fair)));
                case ScoreType.Low:
                    return new ColorDrawable(new Color(ContextCompat.GetColor(global::Android.App.Application.Context, Resource.Color.status_extreme)));
                case ScoreType.Moderate:
                    return new ColorDrawable(new Color(ContextCompat.GetColor(global::Android.App.Application.Context, Resource.Color.status_exposed)));
                case ScoreType.Best:
                    return new ColorDrawable(new Color(ContextCompat.GetColor(global::Android.App.Application.Context, Resource.Color.status_ace)));
                // Any other value, including an enum number with no name, falls back to
                // status_default.
                default:
                    return new ColorDrawable(new Color(ContextCompat.GetColor(global::Android.App.Application.Context, Resource.Color.status_default)));


            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
