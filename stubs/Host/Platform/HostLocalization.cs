// Stands in for the Localization plugin's Android half (Eltalia.MvvmCross.Plugins.Localization.Droid):
// ILocalization reports the device's culture and applies it to the UI thread (here: to every thread).

using System;
using System.Globalization;
using Eltalia.MvvmCross.Plugins.Localization;

namespace RENSARIX.Host.Platform
{
    public class HostLocalization : ILocalization
    {
        private readonly CultureInfo _culture;

        /// <summary>The culture given, else en-US (the invariant culture where en-US cannot be had).</summary>
        public HostLocalization(CultureInfo culture = null)
        {
            _culture = culture ?? DefaultCulture();
        }

        public CultureInfo GetCurrentCultureInfo()
        {
            return _culture;
        }

        public void SetLocale()
        {
            CultureInfo.DefaultThreadCurrentCulture = _culture;
            CultureInfo.DefaultThreadCurrentUICulture = _culture;
            CultureInfo.CurrentCulture = _culture;
            CultureInfo.CurrentUICulture = _culture;
        }

        private static CultureInfo DefaultCulture()
        {
            try
            {
                return CultureInfo.GetCultureInfo("en-US");
            }
            catch (CultureNotFoundException)
            {
                return CultureInfo.InvariantCulture;
            }
        }
    }
}
