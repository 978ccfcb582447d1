using System;
using System.Globalization;
using MvvmCross.Platform.Converters;

namespace Eltalia.MvvmCross.Plugins.ValueConverters
{
    /// <summary>
    /// String is not null value converter.
    /// </summary>
    public class StringIsNotNullValueConverter : MvxValueConverter<string, bool>
    {
        public static string Name = "StringIsNotNullValueConverter";

        /// <summary>
        /// Determines whether the specified value is neither null nor empty.
        /// </summary>
        /// <returns><c>true</c>, if the value is neither null nor empty, <c>false</c> otherwise.</returns>
        /// <param name="value">Value.</param>
        /// <param name="targetType">Target type.</param>
        /// <param name="parameter">Parameter.</param>
        /// <param name="culture">Culture.</param>
        protected override bool Convert (string value, Type targetType, object parameter, CultureInfo culture)
        {
            return !string.IsNullOrEmpty (value);
        }
    }
}
