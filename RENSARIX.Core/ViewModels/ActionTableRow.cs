/*
 * Wraps a model in a table row that has a checked flag and an optional date, and passes changes of
 * either to commands given by the owner. The commands are held through weak references, so the row
 * does not keep them alive. If a command has been collected or cannot execute, the new value is
 * still stored and announced, but nothing runs. Checked calls its command only when the value
 * actually changes, while Date calls its command on every assignment.
 */
using System;
using MvvmCross.Core.ViewModels;
using Eltalia.MvvmCross.Tables;

namespace RENSARIX.Core.ViewModels
{
    public class ActionTableRow<TModel> : TableModelRow<TModel> where TModel : class
	{
		private WeakReference<MvxCommand<ActionTableRow<TModel>>> _checkedChangedCommand;
        private WeakReference<MvxCommand<ActionTableRow<TModel>>> _dateChangedCommand;

        public ActionTableRow(MvxCommand<ActionTableRow<TModel>> checkedChangedCommand, MvxCommand<ActionTableRow<TModel>> dateChangedCommand)
		{
			// A null command is wrapped as well; TryGetTarget then yields null, so no command
			// runs.
			_checkedChangedCommand = new WeakReference<MvxCommand<ActionTableRow<TModel>>>(checkedChangedCommand);
            // When no date command is given, _dateChangedCommand stays null and the Date setter
            // skips the lookup.
            if (dateChangedCommand != null)
            {
                _dateChangedCommand = new WeakReference<MvxCommand<ActionTableRow<TModel>>>(dateChangedCommand);
            }
        }

		private bool _checked;

		public bool Checked
		{
			get
			{
				return _checked;
			}
			set
			{
				// The change has to be detected before the assignment, because afterwards the
				// values would always be equal. PropertyChanged is raised even when the value is
				// unchanged; only the command depends on the change.
				bool changed = false;
				if (_checked != value)
				{
					changed = true;
				}
				_checked = value;
				RaisePropertyChanged(() => Checked);

				MvxCommand<ActionTableRow<TModel>> command = null;
				if (changed && _checkedChangedCommand != null)
					_checkedChangedCommand.TryGetTarget(out command);
				if (command != null && command.CanExecute())
					command.Execute(this);
			}
		}

        private DateTime? _date;

        public DateTime? Date
        {
            get { return _date; }
            set
            {
                _date = value;
                RaisePropertyChanged(() => Date);
                RaisePropertyChanged(() => DateDisplayValue);

                MvxCommand<ActionTableRow<TModel>> command = null;
                if (_dateChangedCommand != null)
                    _dateChangedCommand.TryGetTarget(out command);
                if (command != null && command.CanExecute())
                    command.Execute(this);
            }
        }

        public string DateDisplayValue
        {
            get
            {
                // A missing date is shown as an empty string, not passed to the formatter.
                if (!Date.HasValue)
                {
                    return string.Empty;
                }
                return Util.ToActionTakenDate(Date.Value);
            }
        }
    }
}
