/*
 * Turns a ContactType into a "res:" icon reference string so bindings can show the matching
 * contact icon.
 */
using System;
using System.Globalization;
using RENSARIX.Common.Models;
using MvvmCross.Platform.Converters;

namespace RENSARIX.Droid
{
    public class ContactTypeValueConverter : MvxValueConverter<ContactType, string>
    {
        public static string Name { get; } = "ContactType";

        protected override string Convert(ContactType value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (value)
            {
                case ContactType.Facebook:
                    return "res:icon_contact_facebook";

                    case ContactType.LiveChat:
                    return "res:icon_contact_live_chat";

                    case ContactType.Phone:
                    return "res:icon_contact_phone";

                    case ContactType.Twitter:
                    return "res:icon_contact_twitter";

                    // Website shares the default branch, so any ContactType value without its own
                    // case also gets the website icon.
                    case ContactType.Website:
                default:
                    return "res:icon_contact_website";
            }
        }
    }
}
