/*
 * Returns a ColorDrawable for an answer type: green for YesOrNo, red for TrueOrFalse and orange
 * for MultipleChoice. The colours are read from app resources through the application context.
 */
using MvvmCross.Platform.Converters;
using RENSARIX.Core.ViewModels;
using Android.Graphics.Drawables;
using Android.Graphics;
using Android.Support.V4.Content;
using Android.App;
using RENSARIX.Common.Models;

namespace RENSARIX.Droid.Converters
{
    public class AnswerTypeToColorValueConverter : IMvxValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value is unboxed as AnswerType, so a null value throws here instead of reaching
            // the default branch.
            switch ((AnswerType)value)
            {
                case AnswerType.YesOrNo:
                    return new ColorDrawable(new Color(ContextCompat.GetColor(Android.App.Application.Context, Resource.Color.colorGreen)));
                case AnswerType.TrueOrFalse:
                    return new ColorDrawable(new Color(ContextCompat.GetColor(Android.App.Application.Context, Resource.Color.colorRed)));
                case AnswerType.MultipleChoice:
                    return new ColorDrawable(new Color(ContextCompat.GetColor(Android.App.Application.Context, Resource.Color.colorOrange)));
                // Any other answer type gets the same green as YesOrNo.
                default:
                    return new ColorDrawable(new Color(ContextCompat.GetColor(Android.App.Application.Context, Resource.Color.colorGreen)));
            }
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }
    }
}
