/*
 * Relays NotificationReceived local broadcasts to an IPushEventHandler, passing on the title and
 * body extras set by AndroidFirebaseMessagingService.
 */
using Android.Content;

namespace RENSARIX.Droid
{
    [BroadcastReceiver(Enabled = true, Exported = false)]
    public class PushReceiver : BroadcastReceiver
    {
        private readonly IPushEventHandler PushEventHandler;

        /// <summary>
        /// The parameterless constructor lets Android create the receiver itself. An instance made
        /// this way has no handler, so it drops every push.
        /// </summary>
        public PushReceiver() { }

        public PushReceiver(IPushEventHandler pushEventHandler)
        {
            PushEventHandler = pushEventHandler;
        }

        public override void OnReceive(Context context, Intent intent)
        {
            string title = intent.GetStringExtra(AndroidFirebaseMessagingService.ExtraTitle);
            string body = intent.GetStringExtra(AndroidFirebaseMessagingService.ExtraBody);

            PushEventHandler?.OnPush(title, body);
        }
    }
}
