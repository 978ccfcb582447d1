/*
 * Contract with a single CloseContext method, whose effect lies with each implementer.
 */
using Android.Views.InputMethods;
using Android.Content;
using Android.App;
using Android.Widget;
using Android.Views;

namespace RENSARIX.Droid
{
    public interface ICloseContext
    {
        void CloseContext();
    }
}
