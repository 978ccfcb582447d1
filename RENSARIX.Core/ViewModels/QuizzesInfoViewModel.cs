/*
 * Exposes a QuizzesInfo model's available, started and complete quiz groups, with their counts and
 * progress, for binding. Each Show command forwards to the matching command passed to the
 * constructor and hands it this view model, so the owner decides what choosing a group does. Those
 * owner commands are held only through weak references.
 */
namespace RENSARIX.Core.ViewModels
{
	using System.Collections.Generic;
	using MvvmCross.Core.ViewModels;
	using RENSARIX.Common;
	using RENSARIX.Common.Models;
	using System;

	public class QuizzesInfoViewModel : MvxViewModel
	{
		QuizzesInfo quizzesInfoModel;
		
		#region Commands
		
		/// <summary>
		/// With a weak reference, the owner's command can be collected once nothing else holds it.
		/// The getter then returns null, and the Show command does nothing; assigning null has the
		/// same effect.
		/// </summary>
		WeakReference wAvailableChangedCommand;
		public MvxCommand AvailableChangedCommand
		{
			get 
			{
				if (wAvailableChangedCommand == null)
				{
					return null;
				}
				else
				{
					return wAvailableChangedCommand.Target as MvxCommand;
				}
			}
			set 
			{
				wAvailableChangedCommand = new WeakReference(value);
			}
		}
		
		MvxCommand _showAvailableCommand;
		public MvxCommand ShowAvailableCommand
		{
			get
			{
				_showAvailableCommand = _showAvailableCommand ?? (_showAvailableCommand = new MvxCommand(HandleShowAvailableCommand));
				return _showAvailableCommand;
			}
		}

		WeakReference wStartedChangedCommand;
		public MvxCommand StartedChangedCommand
		{		
			get 
			{
				if (wStartedChangedCommand == null)
				{
					return null;
				}
				else
				{
					return wStartedChangedCommand.Target as MvxCommand;
				}
			}
			set 
			{
				wStartedChangedCommand = new WeakReference(value);
			}
		}
		
		MvxCommand _showStartedCommand;
		public MvxCommand ShowStartedCommand
		{
			get
			{
				_showStartedCommand = _showStartedCommand ?? (_showStartedCommand = new MvxCommand(HandleShowStartedCommand));
				return _showStartedCommand;
			}
		}

		WeakReference wCompleteChangedCommand;
		public MvxCommand CompleteChangedCommand
		{		
			get 
			{
				if (wCompleteChangedCommand == null)
				{
					return null;
				}
				else
				{
					return wCompleteChangedCommand.Target as MvxCommand;
				}
			}
			set 
			{
				wCompleteChangedCommand = new WeakReference(value);
			}
		}
		
		MvxCommand _showCompleteCommand;
		public MvxCommand ShowCompleteCommand
		{
			get
			{
				_showCompleteCommand = _showCompleteCommand ?? (_showCompleteCommand = new MvxCommand(HandleShowCompleteCommand));
				return _showCompleteCommand;
			}
		}
		
		#endregion

		#region Properties	
		
		public List<Quiz> AvailableGroup 
		{ 
			get
			{
				return quizzesInfoModel.AvailableGroup;
			}
			set
			{
				// Group setters write into the model and raise a change only for their own group,
				// while Progress and the counts are read-only pass-throughs that raise nothing.
				quizzesInfoModel.AvailableGroup = value;
				RaisePropertyChanged("AvailableGroup");
			}
		}
		
		public List<Quiz> CompleteGroup
		{ 
			get
			{
				return quizzesInfoModel.CompleteGroup;
			}
			set
			{
				quizzesInfoModel.CompleteGroup = value;
				RaisePropertyChanged("CompleteGroup");
			}
		}
		
		public List<Quiz> StartedGroup
		{ 
			get
			{
				return quizzesInfoModel.StartedGroup;
			}
			set
			{
				quizzesInfoModel.StartedGroup = value;
				RaisePropertyChanged("StartedGroup");
			}
		}
		
		public SelectedQuizzes SelectedQuizzes
		{
			get
			{
				return quizzesInfoModel.SelectedQuizzes;
			}
			set
			{
				quizzesInfoModel.SelectedQuizzes = value;
				RaisePropertyChanged("SelectedQuizzes");
			}
		}
		
		public float Progress
		{
			get
			{
				return quizzesInfoModel.Progress;
			}
		}
		
		public int AvailableCount
		{
			get
			{
				return quizzesInfoModel.AvailableCount;
			}
		}
		
		public int StartedCount
		{
			get 
			{
				return quizzesInfoModel.StartedCount;
			}
		}

		public int CompleteCount
		{
			get
			{
				return quizzesInfoModel.CompleteCount;
			}
		}
		
		#endregion
		
		/// <summary>
		/// The model is used unchecked by every property, so it must not be null, while any of the
		/// three commands may be null.
		/// </summary>
		public QuizzesInfoViewModel(QuizzesInfo quizzesInfo, MvxCommand availableChangedCommand, 
		                            MvxCommand startedChangedCommand, MvxCommand completeChangedCommand)
		{
			quizzesInfoModel = quizzesInfo;
			AvailableChangedCommand = availableChangedCommand;
			StartedChangedCommand = startedChangedCommand;
			CompleteChangedCommand = completeChangedCommand;
		}
		
		void HandleShowAvailableCommand()
		{
			// The command runs only if the owner's command is still alive and reports it can
			// execute, and it receives this view model as its parameter.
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
