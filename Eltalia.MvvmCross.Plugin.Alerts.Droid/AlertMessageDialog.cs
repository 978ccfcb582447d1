/*
 * Shows an AlertMessage as an Android dialog fragment, with an optional bound text input. The
 * constructor stores the message, and OnCreateDialog reads it to build an AlertDialog with a
 * custom title view and at most two buttons. The button handlers run the input command and the
 * message's dismiss callback. OnCreate runs first and drops a fragment that has no message,
 * because OnCreateDialog reads _message without a null check.
 */
using Android.OS;
using System.Linq;
using Android.Views;
using Android.Graphics;
using Android.Content;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Droid.FullFragging.Fragments;
using Eltalia.MvvmCross.Plugins.Alerts;
using Android.App;
using Android.Widget;

namespace Eltalia.MvvmCross.Plugin.Alerts.Droid
{
  public class AlertMessageDialog : MvxDialogFragment
  {
    /// <summary>
    /// Title padding on every side, in raw pixels rather than dp.
    /// </summary>
    private const int TITLE_MARGIN = 20;
    private EditText _input;
    /// <summary>
    /// Null only when the fragment was recreated through the parameterless constructor.
    /// </summary>
    private AlertMessage _message;

    // Android recreates a fragment through this constructor; the message (with its callbacks) can't be saved.
    public AlertMessageDialog()
      : base()
    {
    }

    public AlertMessageDialog(AlertMessage message)
      : base()
    {
      _message = message;
      // Kept, with its message, across a configuration change such as a rotation.
      RetainInstance = true;
    }

    public override void OnCreate(Bundle savedState)
    {
      base.OnCreate(savedState);

      // Restored after the process was killed: there's no message to show, so drop the dialog.
      if (_message == null)
      {
        ShowsDialog = false;
        Dismiss();
      }
    }

    public override Android.App.Dialog OnCreateDialog(Bundle savedState)
    {
      base.OnCreateDialog(savedState);
      this.EnsureBindingContextSet(savedState);

      AlertDialog.Builder dialogBuilder = new AlertDialog.Builder(this.Activity, Resource.Style.Eltalia_Dialog);

      if (_message.Style == AlertViewStyle.Input)
      {
        // BindingInflate needs the binding context set just above. This view becomes the dialog
        // body, and the message body still shows with it.
        View dialogView = this.BindingInflate(Resource.Layout.dialog_input, null);
        dialogBuilder.SetView(dialogView);

        // Stays null for other styles, which is why the positive handler checks it.
        _input = dialogView.FindViewById<EditText>(Resource.Id.input);
      }

      TextView title = new TextView(this.Activity);
      title.SetTextSize(Android.Util.ComplexUnitType.Dip, 18);
      title.SetTextColor(Color.Black);
      title.Text = _message.Title;
      title.SetPadding(TITLE_MARGIN, TITLE_MARGIN, TITLE_MARGIN, TITLE_MARGIN);
      dialogBuilder.SetCustomTitle(title);
      dialogBuilder.SetMessage(_message.Body);

      // Only the first Default button is shown and only the first Cancel button; any further
      // buttons are not shown. For example, two Default buttons give a single positive button
      // titled after the first.
      AlertButton positiveButton = _message.Buttons.FirstOrDefault(x => x.Style == AlertButtonStyle.Default);

      if (positiveButton != null)
      {
        dialogBuilder.SetPositiveButton(positiveButton.Title, (object s, DialogClickEventArgs a) =>
        {
          // The command gets the entered text before OnDidDismiss runs.
          if (_message.Style == AlertViewStyle.Input && _input != null && _message.InputTextCommand != null)
          {
            _message.InputTextCommand.Execute(_input.Text);
          }
          if (_message.OnDidDismiss != null)
          {
            _message.OnDidDismiss(positiveButton);
          }
        });
      } 

      AlertButton negativeButton = _message.Buttons.FirstOrDefault(x => x.Style == AlertButtonStyle.Cancel);

      if (negativeButton != null)
      {
        dialogBuilder.SetNegativeButton(negativeButton.Title, (object s, DialogClickEventArgs a) =>
        {
          if (_message.OnDidDismiss != null)
          {
            _message.OnDidDismiss(negativeButton);
          }
        });
      }

      AlertDialog alert = dialogBuilder.Create();
      // Removes the window title, since the custom title view replaces it.
      alert.RequestWindowFeature((int)WindowFeatures.NoTitle);

      return alert;
    }

    public override void OnDestroyView()
    {
      // A retained dialog is dismissed with its old view unless its dismiss message is cleared.
      if (Dialog != null && RetainInstance)
      {
        Dialog.SetDismissMessage(null);
      }
      base.OnDestroyView();
    }

    public override void OnDestroy()
    {
      base.OnDestroy();
    }
  }
}
