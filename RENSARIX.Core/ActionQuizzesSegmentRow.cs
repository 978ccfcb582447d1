/*
 * Table row for three segments: available, started and complete. Each segment pairs a weakly held
 * parent command with a lazily created command that the view binds to. Running a Show command
 * checks the matching parent command and, if it exists and can execute, executes it with this row
 * as the parameter. A missing or collected parent command makes it do nothing. The constructor's
 * three arguments map in order to available, started and complete.
 */
using System;
using Eltalia.MvvmCross.Tables;
using MvvmCross.Core.ViewModels;
using RENSARIX.Repository;
using RENSARIX.Common;

namespace RENSARIX.Core
{
	public class ActionQuizzesSegmentRow<TModel> : TableModelRow<TModel> where TModel : class
	{
		#region WeakReferences to the events

		/// <summary>
		/// The WeakReference lets the parent's command be collected while rows still exist, and
		/// Target then yields null.
		/// </summary>
		WeakReference wAvailableChangedCommand;
		MvxCommand _showAvailableCommand;
		WeakReference wStartedChangedCommand;
		MvxCommand _showStartedCommand;
		WeakReference wCompleteChangedCommand;
		MvxCommand _showCompleteCommand;

		public MvxCommand AvailableChangedCommand
		{
			get
			{
				if (wAvailableChangedCommand == null)
				{
					return null;
				}
				return wAvailableChangedCommand.Target as MvxCommand;
			}
			set { wAvailableChangedCommand = new WeakReference(value); }
		}

		public MvxCommand ShowAvailableCommand
		{
			get
			{
				// Created on first read and then cached, so bindings always get the same instance.
				return _showAvailableCommand ?? (_showAvailableCommand = new MvxCommand(HandleShowAvailableCommand));
			}
		}

		public MvxCommand StartedChangedCommand
		{
			get
			{
				if (wStartedChangedCommand == null)
				{
					return null;
				}
				return wStartedChangedCommand.Target as MvxCommand;
			}
			set { wStartedChangedCommand = new WeakReference(value); }
		}

		public MvxCommand ShowStartedCommand
		{
			get
			{
				return _showStartedCommand ?? (_showStartedCommand = new MvxCommand(HandleShowStartedCommand));
			}
		}

		public MvxCommand CompleteChangedCommand
		{
			get
			{
				if (wCompleteChangedCommand == null)
				{
					return null;
				}
				return wCompleteChangedCommand.Target as MvxCommand;
			}
			set { wCompleteChangedCommand = new WeakReference(value); }
		}

		public MvxCommand ShowCompleteCommand
		{
			get
			{
				return _showCompleteCommand ?? (_showCompleteCommand = new MvxCommand(HandleShowCompleteCommand));
			}
		}

		#endregion

		public ActionQuizzesSegmentRow(MvxCommand availableChangedCommand,
		                               MvxCommand startedChangedCommand,
		                               MvxCommand completeChangedCommand)
		{
			AvailableChangedCommand = availableChangedCommand;
			StartedChangedCommand = startedChangedCommand;
			CompleteChangedCommand = completeChangedCommand;
		}

		void HandleShowAvailableCommand()
		{
			// The null-conditional with ?? false treats a missing command as not executable.
			if (AvailableChangedCommand?.CanExecute() ?? false)
			{
				AvailableChangedCommand.Execute(this);
			}
		}

		void HandleShowStartedCommand()
		{
			if (StartedChangedCommand?.CanExecute() ?? false)
			{
				StartedChangedCommand.Execute(this);
			}
		}

		void HandleShowCompleteCommand()
		{
			if (CompleteChangedCommand?.CanExecute() ?? false)
			{
				CompleteChangedCommand.Execute(this);
			}
		}
	}
}
