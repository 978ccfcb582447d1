/*
 * A table row for a quiz explanation that exposes Next, Yes and No commands of its own and
 * forwards each tap to a matching command supplied by its creator. The supplied commands are held
 * only through weak references, while the row's own commands are created on first read and kept.
 */
using System;
using MvvmCross.Core.ViewModels;
using Eltalia.MvvmCross.Tables;

namespace RENSARIX.Core
{
	public class ActionQuizzExplanationRow<TModel> : TableModelRow<TModel> where TModel : class
	{
		/// <summary>
		/// Holds the supplied command weakly; once nothing else references it, the getter returns
		/// null and Next taps do nothing.
		/// </summary>
		WeakReference wNextChangedCommand;
		public MvxCommand NextChangedCommand
		{
			get
			{
				if (wNextChangedCommand == null) return null;
				return wNextChangedCommand.Target as MvxCommand;
			}
			set
			{
				wNextChangedCommand = new WeakReference(value);
			}
		}

		MvxCommand _nextCommand;
		public MvxCommand NextCommand
		{
			get
			{
				if (_nextCommand != null) return _nextCommand;
				_nextCommand = new MvxCommand(HandleNextCommand);
				return _nextCommand;
			}
		}
		WeakReference wYesChangedCommand;
		public MvxCommand YesChangedCommand
		{
			get
			{
				if (wYesChangedCommand == null) return null;
				return wYesChangedCommand.Target as MvxCommand;
			}
			set
			{
				wYesChangedCommand = new WeakReference(value);
			}
		}

		MvxCommand _yesCommand;
		public MvxCommand YesCommand
		{
			get
			{
				if (_yesCommand != null) return _yesCommand;
				_yesCommand = new MvxCommand(HandleYesCommand);
				return _yesCommand;
			}
		}
		WeakReference wNoChangedCommand;
		public MvxCommand NoChangedCommand
		{
			get
			{
				if (wNoChangedCommand == null) return null;
				return wNoChangedCommand.Target as MvxCommand;
			}
			set
			{
				wNoChangedCommand = new WeakReference(value);
			}
		}


		MvxCommand _noCommand;
		public MvxCommand NoCommand
		{
			get
			{
				if (_noCommand != null) return _noCommand;
				_noCommand = new MvxCommand(HandleNoCommand);
				return _noCommand;
			}
		}

        /// <summary>
        /// Any of the three may be null; a null is still wrapped, and its getter then returns null.
        /// </summary>
        public ActionQuizzExplanationRow(MvxCommand nextCommand, MvxCommand yesCommand, MvxCommand noCommand)
        {
            NextChangedCommand = nextCommand;
			YesChangedCommand = yesCommand;
			NoChangedCommand = noCommand;
		}

		/// <summary>
		/// Runs the supplied command only if it is still alive and CanExecute returns true, passing
		/// this row as the parameter; Yes and No follow the same pattern.
		/// </summary>
		void HandleNextCommand()
		{
			if (NextChangedCommand?.CanExecute() ?? false)
				NextChangedCommand.Execute(this);
		}
		void HandleYesCommand()
		{
			if (YesChangedCommand?.CanExecute() ?? false)
				YesChangedCommand.Execute(this);

		}
		void HandleNoCommand()
		{
			if (NoChangedCommand?.CanExecute() ?? false)
				NoChangedCommand.Execute(this);
		}
	}
}
