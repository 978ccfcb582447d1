/*
 * Declares the async store, fetch and delete contract for the app's single saved AuthToken.
 */
using System.Threading.Tasks;
using RENSARIX.Common;

namespace RENSARIX.Repository
{
    public interface IAuthTokenRepository
    {
        Task StoreAuthToken(AuthToken authToken);

        Task<AuthToken> GetAuthToken();

        Task DeleteAuthToken();
    }
}
