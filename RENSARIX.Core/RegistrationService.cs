/*
 * Manages the device's push registration and login against the server. It compares, stores and
 * posts push ids, unregisters the stored id, and fetches an auth token with an unauthenticated
 * POST to /login.
 */
using System;
using RENSARIX.Common;
using System.Net.Http;
using Newtonsoft.Json;
using System.Threading.Tasks;
using RENSARIX.Repository;
using MvvmCross.Platform;
using Eltalia.MvvmCross.Plugins.SystemInfo;
using RENSARIX.Common.Models;
using RENSARIX.Repository.Notifications;

namespace RENSARIX.Core
{
	public class RegistrationService : BaseService, IRegistrationService
	{
		private static Object locker = new Object();

		private INotificationsRepository _notificationRepository;
		private IProfileRepository _profileRepository;

		public RegistrationService(INotificationsRepository notificationRepository, IProfileRepository profileRepository)
		{
			_notificationRepository = notificationRepository;
			_profileRepository = profileRepository;
		}

		public async Task<bool> ShouldRegisterPushId(string pushId)
		{
			var currentPushData = await _notificationRepository.GetCurrentRegistration();
			// True when nothing is stored or the stored push id differs, e.g. stored x and new y.
			return currentPushData == null || currentPushData.PushId != pushId;
		}

		public async Task<Status> RegisterPushId(string pushId)
		{
			var osName = Mvx.Resolve<ISystemInfo>().OSName;
			// RegisterStatus is true only when the profile is not out of date.
			var registerStatus = !_profileRepository.IsOutOfDate();
			var pushRegisterRequest = new PushIdRegistrationPayload()
			{
				PushId = pushId,
				RegisterStatus = registerStatus,
				OsName = osName
			};

			// Stored locally before the POST, so the stored registration changes even if the
			// request fails.
			_notificationRepository.SetRegistrationId(pushRegisterRequest);

			var status = await this.AuthenticatedPost<Status>("/register", pushRegisterRequest);

			return status;
		}

		public async Task UnregisterPushId(bool registerStatus = false)
		{
			var currentPushData = await _notificationRepository.GetCurrentRegistration();
			// Nothing is sent when no push id is stored.
			if (currentPushData != null && currentPushData.PushId != null)
			{
				var osName = Mvx.Resolve<ISystemInfo>().OSName;
				var pushRegisterRequest = new PushIdRegistrationPayload()
				{
					PushId = currentPushData.PushId,
					RegisterStatus = registerStatus,
					OsName = osName
				};
				var status = await this.AuthenticatedPost<Status>("/unregister", pushRegisterRequest);
				// The stored id is cleared only on a success status with registerStatus false;
				// passing true keeps it.
				if (status != null && status.IsSuccess() && registerStatus == false)
				{
					_notificationRepository.SetRegistrationId(null);
				}
			}
		}

		public async Task<AuthToken> FetchAuthToken(string userName, string password)
		{
			var loginPayload = new LoginPayload()
			{
				userName = userName,
				password = password
			};
			var token = await this.Post<AuthToken>("/login", loginPayload);

			return token;
		}
	}
}
