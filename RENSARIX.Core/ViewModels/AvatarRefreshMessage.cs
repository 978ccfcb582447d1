/*
 * A messenger message that carries only its sender; SettingsViewModel rebuilds its table on each
 * one.
 */
using MvvmCross.Plugins.Messenger;

namespace RENSARIX.Core.ViewModels
{
	public class AvatarRefreshMessage : MvxMessage
	{
		public AvatarRefreshMessage (object o) : base(o)
		{
		}
	}
}
