/*
 * Shows or hides one of the two answer buttons for a given answer type. The bool parameter says
 * whether the binding is for the yes button.
 */
using System;
using Android.Views;
using RENSARIX.Common.Models;
using MvvmCross.Platform.Converters;

namespace RENSARIX.Droid.Converters
{
    public class AnswerTypeToVisibilityValueConverter : IMvxValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The parameter must be a boxed bool; a string such as "true" makes this cast throw.
            var forYesButton = (bool) parameter;

            // TrueOrFalse with parameter true gives Gone, and with false gives Visible. YesOrNo
            // and MultipleChoice give the reverse.
            switch ((AnswerType) value)
            {
                case AnswerType.YesOrNo:
                    return forYesButton ? ViewStates.Visible : ViewStates.Gone;
                case AnswerType.TrueOrFalse:
                    return forYesButton ? ViewStates.Gone : ViewStates.Visible;
                case AnswerType.MultipleChoice:
                    return forYesButton ? ViewStates.Visible : ViewStates.Gone;
                // Any other answer type shows the button whatever the parameter is.
                default:
                    return ViewStates.Visible;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
