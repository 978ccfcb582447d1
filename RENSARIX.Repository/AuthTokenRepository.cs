/*
 * Keeps the auth token in the Akavache NormalCache under its own Token string; reading returns the
 * first cached AuthToken, and deleting invalidates all of them.
 */
using System;
using System.Threading.Tasks;
using MvvmCross.Platform;
using System.Reactive.Linq;
using RENSARIX.Common;
using System.Linq;
using Akavache;
using System.Reactive.Subjects;
using System.Reactive;

namespace RENSARIX.Repository
{
	public class AuthTokenRepository : IAuthTokenRepository
	{
		public AuthTokenRepository()
		{
		}

		public async Task DeleteAuthToken()
		{
			await CacheConfig.NormalCache.InvalidateAllObjects<AuthToken>();
		}

		public async Task<AuthToken> GetAuthToken()
		{
			return (await CacheConfig.NormalCache.GetAllObjects<AuthToken>()).FirstOrDefault();
		}

        public async Task StoreAuthToken(AuthToken authToken)
		{
            // Each distinct token gets its own key, so earlier tokens stay cached until
            // DeleteAuthToken runs.
            await CacheConfig.NormalCache.InsertObject(authToken.Token, authToken);
		}
    }
}
