/*
 * Stores three per-user profile values in the shared blob cache under fixed keys: whether the
 * tutorial is done, an out-of-date flag, and the first launch date. Each value has a setter that
 * writes it, an async getter that turns any read failure, such as a missing key, into false or
 * null, and a blocking getter that waits on that async getter. CacheConfig.NormalCache must be
 * assigned before any of these methods run.
 */
using System;
using Akavache;
using System.Threading.Tasks;
using System.Reactive.Linq;
using RENSARIX.Common;

namespace RENSARIX.Repository
{
    public class ProfileRepository : IProfileRepository
    {
        #region Constants
        public static String TutorialKey = "Tutorial";
        public static String OutKey = "OutKey";
        public static string LaunchKey = "LaunchDate";
        #endregion

        #region Public
        /// <summary>
        /// Returns to the caller before the write finishes, and callers cannot await it.
        /// </summary>
        public async void SetIsTutorialCompleted(bool complete)
        {
            await CacheConfig.NormalCache.InsertObject(key: TutorialKey, value: complete); 
        }

        public async Task<Boolean> GetIsTutorialCompletedAsync()
        {
            try
            {
                var value = await CacheConfig.NormalCache.GetObject<bool>(ProfileRepository.TutorialKey);
                return value;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public Boolean GetIsTutorialCompleted()
        {
            // Runs the async read on a thread-pool thread and blocks until it finishes; read
            // errors have already become false inside the async getter.
            return Task.Run(() =>
            {
                return GetIsTutorialCompletedAsync().Result;
            }).Result;
        }

        public async Task<Boolean> GetIsOutOfDateAsync()
        {
            try
            {
                var value = await CacheConfig.NormalCache.GetObject<bool>(key: ProfileRepository.OutKey);
                return value;
            }
            catch
            {
                return  false;
            }
        }

        public async Task<DateTime?> GetFirstLaunchDateAsync()
        {
            try
            {
                var value = await CacheConfig.NormalCache.GetObject<DateTime>(key: ProfileRepository.LaunchKey);
                return value;
            }
            catch
            {
                return null;
            }
        }

        public bool IsOutOfDate()
        {
            
            return Task.Run(() =>
            {
                return GetIsOutOfDateAsync().Result;
            }
            ).Result;


        }

        public  async void SetIsOutOfDate(Boolean isOut)
        {
            await CacheConfig.NormalCache.InsertObject(key: ProfileRepository.OutKey, value: isOut);
        }

        public DateTime? FirstLaunchDate()
        {
			var t = Task.Run<DateTime?> (() => 
				{
					return GetFirstLaunchDateAsync().Result;
				}
			);

			DateTime? d;
			// If anything escapes the task, waiting on it rethrows it as an AggregateException,
			// and that case also becomes null here.
			try
			{
				d = t.Result;
			}
			catch
			{
				d = null;
			}

			return d;
        }

        public async void SetFirstLaunchDate(DateTime date)
        {
            await CacheConfig.NormalCache.InsertObject(key: ProfileRepository.LaunchKey, value: date); 
        }
        #endregion
    }
}
