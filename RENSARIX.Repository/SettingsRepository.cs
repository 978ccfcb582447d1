/*
 * Reads and writes notification settings in the Akavache normal cache under one key. Reads fall
 * back to enabled settings with a localized title when the object can't be fetched, and a
 * synchronous helper blocks on that async read.
 */
using System;
using System.Threading.Tasks;
using Akavache;
using System.Reactive.Linq;
using RENSARIX.Common;

using Localization = Eltalia.MvvmCross.Plugins.Localization.Localization;
using StringKey = Eltalia.MvvmCross.Plugins.Localization.StringKey;
namespace RENSARIX.Repository
{
    public class SettingsRepository: ISettingsRepository
    {
        public static string NotificationSettingsKey = "NotificationSettingsKey";

        public bool IsNotificationEnabled()
        {
            // Runs the async read on a thread-pool thread and waits on it, so the caller blocks
            // until either the stored settings or the fallback are returned.
            return Task.Run(() =>  GetNotificationSettings().Result ).Result.Enabled;
        }

        public async Task<NotificationSettings> GetNotificationSettings()
        {
            try {
                return await CacheConfig.NormalCache.GetObject<NotificationSettings>(NotificationSettingsKey);
            } catch {
                // Any exception, such as a key not yet saved, yields these defaults; they are not
                // written back to the cache.
                return new NotificationSettings() { Enabled = true, Title = Localization.GetString(StringKey.Settings_NotificationText) };
            }
        }

        public async Task SaveNotificationSettings(NotificationSettings notificationSettings)
        {
            await CacheConfig.NormalCache.InsertObject(NotificationSettingsKey, notificationSettings);
        }
    }
}
