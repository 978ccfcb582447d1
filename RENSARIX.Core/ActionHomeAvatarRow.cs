/*
 * Table row with two lazily created commands. Each forwards to a parent command that the row holds
 * only weakly, passing the row itself as the parameter. The retake command first resets the quiz
 * in the row's model.
 */
using System;
using Eltalia.MvvmCross.Tables;
using MvvmCross.Core.ViewModels;
using RENSARIX.Repository;
using RENSARIX.Common;
using MvvmCross.Platform;
using RENSARIX.Common.Models;

namespace RENSARIX.Core
{
	public class ActionHomeAvatarRow<TModel> : TableModelRow<TModel> where TModel : class
	{
		#region WeakReferences to the events

		/// <summary>
		/// Held weakly so the row does not keep the parent's command alive. The getter returns null
		/// when nothing was set or the command has been collected.
		/// </summary>
		WeakReference wInfoChangedCommand;
		MvxCommand _showInfoCommand;
		MvxCommand _retakeQuizCommand;

		public MvxCommand InfoChangedCommand
		{
			get
			{
				if (wInfoChangedCommand == null)
				{
					return null; 
				}
				return wInfoChangedCommand.Target as MvxCommand;
			}
			set { wInfoChangedCommand = new WeakReference(value); }
		}

		public MvxCommand ShowInfoCommand
		{
			get
			{
				return _showInfoCommand ?? (_showInfoCommand = new MvxCommand(HandleShowInfoCommand));
			}
		}

		public MvxCommand RetakeQuizCommand
		{
			get
			{
				return _retakeQuizCommand ?? (_retakeQuizCommand = new MvxCommand(HandleRetakeQuizCommand));
			}
		}

		#endregion

		public ActionHomeAvatarRow(MvxCommand infoChangedCommand)
		{
			InfoChangedCommand = infoChangedCommand;
		}

		void HandleShowInfoCommand()
		{
			if (InfoChangedCommand?.CanExecute() ?? false)
			{
				InfoChangedCommand.Execute(this);
			}
		}

		void HandleRetakeQuizCommand()
		{
			var quizzesRepository = Mvx.Resolve<IQuizzesRepository>();
			// Model is cast to Quiz here, and the reset runs before the parent command is told.
			quizzesRepository.ResetCompletedQuiz((this.Model as Quiz).QuizzId);
			HandleShowInfoCommand();
		}
	}
}
