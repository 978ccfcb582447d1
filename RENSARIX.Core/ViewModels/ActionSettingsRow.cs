/*
 * A settings table row that reports two kinds of change to its owner: setting Receive, and tapping
 * EditAvatarCommand. Both owner commands are held through weak references and either may be null,
 * in which case that change is not reported.
 */
using System;
using MvvmCross.Core.ViewModels;
using Eltalia.MvvmCross.Tables;

namespace RENSARIX.Core.ViewModels
{
	public class ActionSettingsRow<TModel> : TableModelRow<TModel> where TModel : class
	{
		WeakReference wEnabledChangedCommand;
		public MvxCommand<ActionSettingsRow<TModel>> EnabledChangedCommand {
			get { return wEnabledChangedCommand?.Target as MvxCommand<ActionSettingsRow<TModel>>; }
			set { wEnabledChangedCommand = new WeakReference(value); }
		}

		WeakReference wEditChangedCommand;
		public MvxCommand<ActionSettingsRow<TModel>> EditChangedCommand {
			get { return wEditChangedCommand?.Target as MvxCommand<ActionSettingsRow<TModel>>; }
			set { wEditChangedCommand = new WeakReference(value); }
		}

		MvxCommand _editAvatarCommand;
		public MvxCommand EditAvatarCommand {
			get { return _editAvatarCommand ?? (_editAvatarCommand = new MvxCommand(HandleEditAvatarCommand)); }
		}

		bool _receive;
		public bool Receive {
			get { return _receive; }
			set
			{
				// Every set raises PropertyChanged and then runs the enabled-changed command with
				// this row, even when the value has not changed. This includes a set in an object
				// initializer, which runs after the constructor has stored the commands.
				this._receive = value;
				RaisePropertyChanged(() => Receive);
				if (EnabledChangedCommand?.CanExecute() ?? false)
					EnabledChangedCommand.Execute(this);
			}
		}

		public ActionSettingsRow (MvxCommand<ActionSettingsRow<TModel>> enabledChangedCommand, MvxCommand<ActionSettingsRow<TModel>> editChangedCommand)
		{
			this.EnabledChangedCommand = enabledChangedCommand;
			this.EditChangedCommand = editChangedCommand;
		}

		void HandleEditAvatarCommand()
		{
			if (EditChangedCommand?.CanExecute() ?? false)
				EditChangedCommand.Execute(this);
		}
	}
}
