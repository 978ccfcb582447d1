// Stands in for the Alerts plugin's Android half (Eltalia.MvvmCross.Plugin.Alerts.Droid/AlertMessageDialog.cs, shown by BaseView's
// AlertMessage subscription) and for MainApplication.OnPush's dialog: alerts are kept pending,
// printed with numbered buttons, and answered by number.

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Eltalia.MvvmCross.Plugins.Alerts;

namespace RENSARIX.Host
{
    public class AlertHost
    {
        private readonly TextWriter _output;
        private readonly List<AlertMessage> _pending = new List<AlertMessage>();

        public AlertHost(TextWriter output)
        {
            _output = output;
        }

        /// <summary>The alert on top, or null.</summary>
        public AlertMessage Current
        {
            get { lock (_pending) { return _pending.LastOrDefault(); } }
        }

        /// <summary>Shows an alert: it becomes the top pending one (printed in full with the screen).</summary>
        public void Show(AlertMessage message)
        {
            lock (_pending)
            {
                _pending.Add(message);
            }
            _output.WriteLine("[alert] opened: " + message.Title);
        }

        public static bool IsInput(AlertMessage message)
        {
            // AlertViewStyle.InputDialog (any input style the enum may gain counts too).
            return message.Style.ToString().IndexOf("Input", StringComparison.OrdinalIgnoreCase) >= 0;
        }

        public static void Print(TextWriter output, AlertMessage message)
        {
            output.WriteLine("[alert] " + message.Title + (IsInput(message) ? "  (input: answer N text)" : string.Empty));
            if (!string.IsNullOrEmpty(message.Body))
            {
                output.WriteLine("  " + message.Body.Replace("\n", "\n  "));
            }
            var number = 1;
            foreach (var button in message.Buttons)
            {
                output.WriteLine("  " + number++ + ") " + button.Title + " [" + button.Style + "]");
            }
        }

        /// <summary>
        /// Answers the top alert with button number (1-based), as AlertMessageDialog does: for an
        /// input alert's Default button InputTextCommand runs first with the text, then OnDidDismiss.
        /// Returns an error message, or null when done.
        /// </summary>
        public string Answer(int number, string text)
        {
            var message = Current;
            if (message == null)
            {
                return "no alert is open";
            }
            var buttons = message.Buttons.ToList();
            if (number < 1 || number > buttons.Count)
            {
                return "no button " + number + " (1.." + buttons.Count + ")";
            }
            lock (_pending)
            {
                _pending.Remove(message);
            }
            var button = buttons[number - 1];
            _output.WriteLine("[alert] answered " + button.Title);
            if (IsInput(message) && button.Style == AlertButtonStyle.Default && message.InputTextCommand != null)
            {
                message.InputTextCommand.Execute(text ?? string.Empty);
            }
            if (message.OnDidDismiss != null)
            {
                message.OnDidDismiss(button);
            }
            return null;
        }

        /// <summary>Back on an open dialog cancels it without running any button's action.</summary>
        public bool CancelTop()
        {
            var message = Current;
            if (message == null)
            {
                return false;
            }
            lock (_pending)
            {
                _pending.Remove(message);
            }
            _output.WriteLine("[alert] dismissed " + message.Title);
            return true;
        }
    }
}
