namespace RENSARIX.Core.ViewModels
{
	using System.Collections.Generic;
	using MvvmCross.Core.ViewModels;
	using RENSARIX.Common;
	using RENSARIX.Common.Models;
	using System;

	public class QuizzesInfoViewModel : MvxViewModel
	{
		QuizzesInfo qiModel;
		
		#region Commands
		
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
				return qiModel.AvailableGroup;
			}
			set
			{
				qiModel.AvailableGroup = value;
				RaisePropertyChanged("AvailableGroup");
			}
		}
		
		public List<Quiz> CompleteGroup
		{ 
			get
			{
				return qiModel.CompleteGroup;
			}
			set
			{
				qiModel.CompleteGroup = value;
				RaisePropertyChanged("CompleteGroup");
			}
		}
		
		public List<Quiz> StartedGroup
		{ 
			get
			{
				return qiModel.StartedGroup;
			}
			set
			{
				qiModel.StartedGroup = value;
				RaisePropertyChanged("StartedGroup");
			}
		}
		
		public SelectedQuizzes SelectedQuizzes
		{
			get
			{
				return qiModel.SelectedQuizzes;
			}
			set
			{
				qiModel.SelectedQuizzes = value;
				RaisePropertyChanged("SelectedQuizzes");
			}
		}
		
		public float Progress
		{
			get
			{
				return qiModel.Progress;
			}
		}
		
		public int AvailableCount
		{
			get
			{
				return qiModel.AvailableCount;
			}
		}
		
		public int StartedCount
		{
			get 
			{
				return qiModel.StartedCount;
			}
		}

		public int CompleteCount
		{
			get
			{
				return qiModel.CompleteCount;
			}
		}
		
		#endregion
		
		public QuizzesInfoViewModel(QuizzesInfo qi, MvxCommand availableChangedCommand, 
		                            MvxCommand startedChangedCommand, MvxCommand completeChangedCommand)
		{
			qiModel = qi;
			AvailableChangedCommand = availableChangedCommand;
			StartedChangedCommand = startedChangedCommand;
			CompleteChangedCommand = completeChangedCommand;
		}
		
		void HandleShowAvailableCommand()
		{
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
