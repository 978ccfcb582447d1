/*
 * A table row that passes its own close tap on to a close command owned elsewhere. That command is
 * held only through a WeakReference, so the row does not keep its owner alive. If the command has
 * been collected, is null or cannot execute, the tap does nothing.
 */
using System;
using MvvmCross.Core.ViewModels;
using Eltalia.MvvmCross.Tables;

namespace RENSARIX.Core.ViewModels
{
	public class ActionScoreInfoHeaderRow<TModel> : TableModelRow<TModel> where TModel : class
	{
		WeakReference wCloseViewModelCommand;
		public MvxCommand<ActionScoreInfoHeaderRow<TModel>> CloseViewModelCommand {
			get { return wCloseViewModelCommand?.Target as MvxCommand<ActionScoreInfoHeaderRow<TModel>>; }
			set { wCloseViewModelCommand = new WeakReference(value); }
		}

		MvxCommand _closeCommand;
		public MvxCommand CloseCommand {
			get { return _closeCommand ?? (_closeCommand = new MvxCommand(HandleCloseCommand)); }
		}

		public ActionScoreInfoHeaderRow (MvxCommand<ActionScoreInfoHeaderRow<TModel>> closeViewModelCommand)
		{
			CloseViewModelCommand = closeViewModelCommand;
		}

		void HandleCloseCommand()
		{
			if (CloseViewModelCommand?.CanExecute() ?? false)
				CloseViewModelCommand.Execute(this);
		}
	}
}
