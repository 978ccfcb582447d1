/*
 * Date picker dialog that opens on today's date and passes the chosen date to a callback as a UTC
 * DateTime.
 */
using System;
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Widget;

namespace RENSARIX.Droid
{
    public class DatePickerFragment : DialogFragment, DatePickerDialog.IOnDateSetListener
    {
        Action<DateTime> _dateSelected;
        public DatePickerFragment(Action<DateTime> onDateSelected)
        {
            _dateSelected = onDateSelected;
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            DateTime now = DateTime.Now;
            // Android months count from 0, so the month is shifted down; for example, March (3) is
            // passed as 2.
            return new DatePickerDialog(Activity, this, now.Year, now.Month - 1, now.Day);
        }

        public void OnDateSet(DatePicker view, int year, int monthOfYear, int dayOfMonth)
        {
            // The month is shifted back up. The date has an unspecified Kind at midnight, so
            // ToUniversalTime treats it as local time and converts it.
            DateTime dt = new DateTime(year, monthOfYear + 1, dayOfMonth).ToUniversalTime();

            _dateSelected(dt);
        }
    }
}
