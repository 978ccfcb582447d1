/*
 * Carries an alert's title, body, presentation style, optional input text and input command,
 * buttons, and a dismissal callback as a messenger message. Buttons can only be added through
 * AddButton or AddButtons, which keep the list to at most one Cancel-style button. The dismissal
 * callback is fixed at construction, while the other values stay settable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MvvmCross.Core.ViewModels;
using MvvmCross.Plugins.Messenger;

namespace Eltalia.MvvmCross.Plugins.Alerts
{
    public class AlertMessage : MvxMessage
    {
        private List<AlertButton> _buttons;

        public AlertMessage(object sender, Action<AlertButton> onDidDismiss = null, MvxCommand<string> inputTextCommand = null)
            : base(sender)
        {
            OnDidDismiss = onDidDismiss;
            InputTextCommand = inputTextCommand;
        }

        public Action<AlertButton> OnDidDismiss { get; private set; }
        public MvxCommand<string> InputTextCommand { get; set; }

        public string Title { get; set; } = string.Empty;
        public string Body { get; set; }
        public AlertViewStyle Style { get; set; }
        public string InputText { get; set; }

        public IEnumerable<AlertButton> Buttons
        {
            // Creates the list on first read, so Buttons is empty rather than null before any
            // button is added.
            get { return _buttons ?? (_buttons = new List<AlertButton>()); }
        }

        public void AddButton(AlertButton button)
        {
            if (_buttons == null)
            {
                _buttons = new List<AlertButton>();
            }

            _buttons.Add(button);

            // The button is added before counting, so a second Cancel makes the count 2. It is
            // then removed, leaving the list unchanged, before the exception is thrown.
            if (_buttons.Count(b => b.Style == AlertButtonStyle.Cancel) > 1)
            {
                _buttons.RemoveAt(_buttons.Count - 1);
                throw new NotSupportedException("An AlertMessage can only contain one button with AlertButtonStyle.Cancel");
            }
        }

        public void AddButtons(params AlertButton[] buttons)
        {
            // Buttons are added in order, so if a later one throws, earlier ones stay added.
            foreach (var button in buttons)
            {
                AddButton(button);
            }
        }
    }
}
