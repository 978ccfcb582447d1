/*
 * A messenger message that carries only its sender.
 */
using MvvmCross.Plugins.Messenger;

namespace RENSARIX.Core.ViewModels
{
    public class NotificationRefreshMessage : MvxMessage
    {
        public NotificationRefreshMessage(object o) : base(o) { }
    }
}
