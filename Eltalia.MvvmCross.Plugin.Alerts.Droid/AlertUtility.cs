/*
 * Extension method that shows an AlertMessage from an MvvmCross activity. It wraps the message in
 * an AlertMessageDialog and shows it through the activity's fragment manager under a fixed tag.
 */
using Android.Content;
using MvvmCross.Droid.FullFragging.Views;
using Eltalia.MvvmCross.Plugins.Alerts;
using Android.App;

namespace Eltalia.MvvmCross.Plugin.Alerts.Droid
{
  public static class AlertUtility
  {
    public static void ShowAlertDialog(this MvxActivity activity, AlertMessage message)
    {
      AlertMessageDialog dialog = new AlertMessageDialog(message);
      dialog.Show(((Activity)activity).FragmentManager.BeginTransaction(), "DATETIME");
    }
  }
}
