/*
 * Asynchronous contract for registering a push id, checking whether a push id should be
 * registered, unregistering, and fetching an auth token from a user name and password.
 */
using RENSARIX.Common;
using System.Threading.Tasks;

namespace RENSARIX.Core
{
	public interface IRegistrationService
	{
		Task<Status> RegisterPushId(string pushId);

		Task<bool> ShouldRegisterPushId(string pushId);

		Task UnregisterPushId(bool registerStatus = false);

	    Task<AuthToken> FetchAuthToken(string userName, string password);
	}
}
