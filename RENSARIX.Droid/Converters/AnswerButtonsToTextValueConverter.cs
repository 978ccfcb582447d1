/*
 * Picks the label of one answer button for a binding, with the binding parameter giving the button
 * index.
 */
using RENSARIX.Common.Models;
using Eltalia.MvvmCross.Plugins.Localization;
using MvvmCross.Platform.Converters;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace RENSARIX.Droid.Converters
{
    public class AnswerButtonsToTextValueConverter : IMvxValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var buttons = value as List<AnswerButton>;
            var index = System.Convert.ToInt32(parameter);
            // Count >= index + 1 means the index exists, e.g. index 1 needs at least two buttons.
            // A null list or a shorter one falls back to the fixed labels.
            if (buttons != null && buttons.Count >= index + 1)
            {
                return buttons[index].ButtonText;
            }

            // Fallback labels: index 0 gets the confirm title, and any other index gets the back
            // label.
            return index == 0 ? Localization.GetString(StringKey.ARConfirmButtonTitle) : Localization.GetString(StringKey.ARBackButtonLabel);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
