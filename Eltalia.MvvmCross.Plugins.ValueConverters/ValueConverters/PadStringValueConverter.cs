/*
 * Appends as many newline characters as the binding parameter gives to the end of the bound
 * string, for one-way display bindings.
 */
using System;
using System.Globalization;
using MvvmCross.Platform.Converters;

namespace Eltalia.MvvmCross.Plugins.ValueConverters.ValueConverters
{
    public class PadStringValueConverter : MvxValueConverter<string, string>
    {
        public static string Name = "PadStringValueConverter";

        /// <summary>
        /// Convert the specified value, targetType, parameter and culture.
        /// </summary>
        /// <returns>The convert.</returns>
        /// <param name="value">Value.</param>
        /// <param name="targetType">Target type.</param>
        /// <param name="parameter">Parameter.</param>
        /// <param name="culture">Culture.</param>
        protected override string Convert (string value, Type targetType, object parameter, CultureInfo culture)
        {
            var padString = string.Empty;

            // A null parameter, or one converting to zero or less, adds nothing; a parameter that
            // cannot convert to an integer makes Convert.ToInt32 throw.
            if (parameter != null && System.Convert.ToInt32(parameter, CultureInfo.InvariantCulture) > 0) {

                for (int i = 0; i < System.Convert.ToInt32(parameter, CultureInfo.InvariantCulture); i++) {
                    padString += "\n";
                }
            }
            // A null value formats as empty: "ab" with parameter 2 gives "ab\n\n", and null with
            // parameter 2 gives "\n\n".
            return string.Format ("{0}{1}", value, padString);
        }
    }
}
