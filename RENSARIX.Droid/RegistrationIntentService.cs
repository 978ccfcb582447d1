/*
 * Fetches the instance ID token on the IntentService worker thread and hands it to
 * IRegistrationService. The static lock lets only one fetch-and-register run at a time, even
 * across service instances.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;

using Android.Gms.Gcm;
using Android.Gms.Iid;
using MvvmCross.Platform;
using Java.IO;
using RENSARIX.Core;

namespace RENSARIX.Droid
{
    [Service(Exported = false)]
    class RegistrationIntentService : IntentService
    {
        static object locker = new object();

        public RegistrationIntentService() : base("RegistrationIntentService") { }

        protected override void OnHandleIntent(Intent intent)
        {
            try
            {
                lock (locker)
                {
                    var instanceID = InstanceID.GetInstance(this);
                    var token = instanceID.GetToken("YOUR_GCM_SENDER_ID", GoogleCloudMessaging.InstanceIdScope);

                    SendRegistrationToAppServer(token);
                }
            }
            catch (Exception e)
            {
            }
        }

        void SendRegistrationToAppServer(string token)
        {
            // Wait blocks the worker thread until the server call finishes, so the lock is held
            // for the whole registration.
            Mvx.Resolve<IRegistrationService>().RegisterPushId(token).Wait();
        }
    }
}
