/*
 * Checks whether Google Play services can be used. It returns true only on Success, and always
 * outputs the raw result code. An error message is given only when the problem can be resolved by
 * the user; otherwise error stays null.
 */
namespace RENSARIX.Droid
{
    using Android.App;
    using Android.OS;
    using Android.Util;
    using Android.Content;
    using Android.Gms.Gcm;
    using Android.Views;
    using Android.Widget;
    using Android.Gms.Common;
    using Android.Gms.Common.Apis;
    using static Android.Widget.CompoundButton;
    using Android.Content.PM;

    public class GCMUtils
    {
        public static bool IsPlayServicesAvailable(out string error, out int resultCode)
        {
            error = null;
            resultCode = GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(Android.App.Application.Context);
            if (resultCode != ConnectionResult.Success)
            {
                // Non-resolvable failures still return false, but with a null error.
                if (GoogleApiAvailability.Instance.IsUserResolvableError(resultCode))
                {
                    error = GoogleApiAvailability.Instance.GetErrorString(resultCode);
                }

                return false;
            }

            return true;
        }
    }
}
