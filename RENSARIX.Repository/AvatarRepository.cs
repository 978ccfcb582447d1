/*
 * Supplies a fixed set of twelve avatars, built on first request and reused, and saves the chosen
 * avatar in the Akavache NormalCache under one shared key. Reading the saved avatar falls back to
 * avatar_0 when the cache lookup throws, and the synchronous reader blocks on the async one.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Akavache;
using RENSARIX.Common;
using MvvmCross.Platform;

namespace RENSARIX.Repository
{
    public class AvatarRepository : IAvatarRepository
    {
        public static string AvatarKey = "Avatar";

        private List<Avatar> Avatars { get; set; }

        public List<Avatar> GetAvatars()
        {
            if (Avatars == null)
            {
                Avatars = new List<Avatar>();

                // Produces ids 0 to 11 with image names avatar_0 to avatar_11.
                for (int i = 0; i < 12; i++)
                {
                    Avatar a = new Avatar();
                    a.ImageName = "avatar_" + i;
                    a.Id = i;
                    Avatars.Add(a);
                }
            }

            return Avatars;
        }

        public async void StoreAvatar(Avatar avatar)
        {
            await CacheConfig.NormalCache.InsertObject(AvatarKey, avatar);
        }

        public async Task<Avatar> GetAvatarAsync()
        {
            try
            {
                return await CacheConfig.NormalCache.GetObject<Avatar>(AvatarKey);
            }
            catch
            {
                // Any failure, including a missing key, yields this default avatar.
                return new Avatar() { ImageName = "avatar_0", Id = 0 };
            }
        }

        public Avatar GetAvatar()
        {
            // Runs the async read on the thread pool and blocks the caller until it completes.
            return Task.Run(() => GetAvatarAsync()).Result;
        }
    }
}
