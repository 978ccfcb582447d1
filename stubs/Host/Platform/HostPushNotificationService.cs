// Stands in for RENSARIX.Droid/AndroidPushNotificationService.cs: instead of subscribing the device to
// Firebase Cloud Messaging topics it records and prints the subscriptions; saving a received
// notification is delegated to Core's BasePushNotificationService, as on Android.

using System.Collections.Generic;
using System.IO;
using System.Linq;
using RENSARIX.Core.RestService;

namespace RENSARIX.Host.Platform
{
    public class HostPushNotificationService : BasePushNotificationService, IPushNotificationService
    {
        private readonly TextWriter _output;

        public HostPushNotificationService(TextWriter output)
        {
            _output = output;
        }

        /// <summary>The device ids passed to SubscribeToGlobalPush (each joins the "all" topic, as on Android).</summary>
        public List<string> GlobalSubscriptions { get; } = new List<string>();

        /// <summary>Region topics passed to SubscribeToLocalPush, in order.</summary>
        public List<string> RegionSubscriptions { get; } = new List<string>();

        /// <summary>Region topics passed to UnsubscribeFromLocalPush, in order.</summary>
        public List<string> RegionUnsubscriptions { get; } = new List<string>();

        public void SubscribeToGlobalPush(string deviceId)
        {
            lock (GlobalSubscriptions) { GlobalSubscriptions.Add(deviceId); }
            _output.WriteLine("[push] subscribe topic all (device " + deviceId + ")");
        }

        public void SubscribeToLocalPush(string localTopic)
        {
            lock (RegionSubscriptions) { RegionSubscriptions.Add(localTopic); }
            _output.WriteLine("[push] subscribe topic " + localTopic);
        }

        public void UnsubscribeFromLocalPush(string localTopic)
        {
            lock (RegionUnsubscriptions) { RegionUnsubscriptions.Add(localTopic); }
            _output.WriteLine("[push] unsubscribe topic " + localTopic);
        }

        public bool IsAndroid()
        {
            return true;
        }

        void IPushNotificationService.SaveNotification(string title, string body, string location)
        {
            _output.WriteLine("[push] save notification \"" + title + "\"");
            base.SaveNotification(title, body, location);
        }
    }
}
