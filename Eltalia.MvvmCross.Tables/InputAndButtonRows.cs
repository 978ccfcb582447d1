/*
 * Ready-made rows. One is an input row that carries editable text and a placeholder and runs a command
 * with itself after every text change. The other is a button row described by a title and a style.
 */
namespace Eltalia.MvvmCross.Tables
{
    using global::MvvmCross.Core.ViewModels;

    /// <summary>
    ///     A TableRow that contains a string input that invokes a MvxCommand when it on change.
    /// </summary>
    public class InputTableRow<TModel> : TableModelRow<TModel> where TModel : class
    {
        /// <summary>
        /// Held weakly, so the row does not keep the command or its owner alive. Once the command
        /// is collected, text changes still notify but run nothing.
        /// </summary>
        private System.WeakReference<MvxCommand<InputTableRow<TModel>>> _inputChangedCommand;

        public InputTableRow(MvxCommand<InputTableRow<TModel>> inputChangedCommand)
        {
            _inputChangedCommand = new System.WeakReference<MvxCommand<InputTableRow<TModel>>>(inputChangedCommand);
        }

        /// <summary>
        ///     Current text input.
        /// </summary>
        public string Input
        {
            get
            {
                return _input;
            }
            set
            {
                // Order matters: the value is stored and announced before the command runs, so the
                // command reads the new Input from the row it receives. This happens on every
                // assignment, even of the same text.
                _input = value;
                RaisePropertyChanged(() => Input);
                MvxCommand<InputTableRow<TModel>> inputChangedCommand = null;
                if (_inputChangedCommand != null)
                {
                    _inputChangedCommand.TryGetTarget(out inputChangedCommand);
                }

                if (inputChangedCommand != null && inputChangedCommand.CanExecute())
                {
                    inputChangedCommand.Execute(this);
                }
            }
        }

        /// <summary>
        ///     UI placeholder when input is empty.
        /// </summary>
        public string Placeholder
        {
            get { return _placeholder; }
            set
            {
                _placeholder = value;
                RaisePropertyChanged(() => Placeholder);
            }
        }

        private string _input;
        private string _placeholder;
    }

    /// <summary>
    /// Title and Style are plain properties, so changing them raises no notification.
    /// </summary>
    public class ButtonRow : TableRow
    {
        public ButtonRow() { }

        public string Title { get; set; }
        public ButtonRowStyle Style { get; set; }
    }
}
