/*
 * Shows a chooser of named phone numbers; picking one opens the dialer with that number filled in,
 * and subclasses call it from their submit buttons.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Provider;
using Android.Telephony;
using Android.Views;
using Android.Widget;
using Eltalia.MvvmCross.Plugins.Localization;
using System.Collections.Generic;
using System.Linq;

namespace RENSARIX.Droid
{
    [Activity(Label = "BaseCaseLogView")]
    public class BaseCaseLogView : BaseView
    {
        public void HandelPhoneCall(Dictionary<string, string> phoneNumberMap)
        {
            // The dialog lists the keys in the dictionary's enumeration order, and t.Which indexes
            // back into this same array to recover the chosen key.
            var options = new string[phoneNumberMap.Keys.Count];
            phoneNumberMap.Keys.CopyTo(options, 0);

            var alert = new AlertDialog.Builder(this)
                .SetTitle("Select who you would like to call")
                .SetItems(options, delegate (object s, DialogClickEventArgs t) {
                    var option = options.ElementAt(t.Which);
                    var phone = "";
                    if (phoneNumberMap.TryGetValue(option, out phone))
                    {
                        // ActionDial only opens the dialer with the number filled in and does not
                        // place the call; a null value leaves the intent without data.
                        Android.Net.Uri phoneNumber = phone != null ? Android.Net.Uri.Parse("tel:" + PhoneNumberUtils.FormatNumber(phone)) : null;
                        Intent intent = new Intent(Intent.ActionDial, phoneNumber);
                        StartActivity(intent);
                    }
                })
                .SetNegativeButton(Localization.GetString(StringKey.CancelAction), delegate (object s, DialogClickEventArgs a) {
                })
                .Show();
        }
    }
}
