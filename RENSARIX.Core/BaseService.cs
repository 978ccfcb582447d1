/*
 * Shared HTTP plumbing for subclasses. Each call builds a fresh HttpClient that asks for JSON,
 * sends a JSON body or query parameters, and deserializes the reply into T with Json.NET. The
 * authenticated variants first get a token from GetAuthToken and send it in an authToken header.
 * Each request method catches any failure and returns default(T), so callers must treat a null or
 * default result as an error.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using MvvmCross.Platform;
using RENSARIX.Repository;
using System.Collections.Generic;
using System.Text;
using System.Linq;

namespace RENSARIX.Core
{
	public class BaseService
	{
		public static string ServerAddress { get; set; } = "https://203.0.113.10:3000"; // Should be the only thing that need to be changed between environments
		public static string ApiUserName { get; set; } = "mobileApp";
		public static string ApiPassword { get; set; } = "<API_PASSWORD>";
		/// <summary>
		/// Authenticated calls go here; with path "/login" the URL is ServerAddress + "/v1/login".
		/// </summary>
		private string ServerURL => ServerAddress + ApiVersion;
		private string ApiVersion = "/v1";
		private string ServerUrlWithoutApiV => ServerAddress;
		/// <summary>
		/// Sends postData as JSON with the token header and requires a success status; an error
		/// status, a timeout (70 s by default) or unparsable JSON all end in default(T).
		/// </summary>
		protected async Task<T> AuthenticatedPost<T>(string path, object postData, int timeoutSeconds = 70) where T : new()
		{
			try {
				using var client = CreateClient(timeoutSeconds);

				var request = new HttpRequestMessage(HttpMethod.Post, string.Join("", ServerURL, path));
				SetRequestContent(request, postData);
				var authToken = await GetAuthToken();
				request.Headers.Add("authToken", String.Format("{0}", authToken));
				var response = await client.SendAsync(request);

				response.EnsureSuccessStatusCode();
				var responseAsString = await response.Content.ReadAsStringAsync();
				try
				{
					var result = JsonConvert.DeserializeObject<T>(responseAsString);
					return result;
				}
				catch (Exception e)
				{
					throw new Exception("AuthenticatedPostException", e);
				}
			} catch (Exception) {
				return default(T);
			}
		}

		/// <summary>
		/// Targets ServerAddress + version + path, for endpoints outside /v1; the strings are
		/// joined as they are, so version needs its leading slash, e.g. "/v2".
		/// </summary>
		protected async Task<T> Post<T>(string path, string version, object postData, int timeoutSeconds = 70)
		{
			return await this.Post<T>(this.ServerUrlWithoutApiV, version, path, postData, timeoutSeconds);
		}
			
		protected async Task<T> Post<T>(string path, object postData, int timeoutSeconds = 70)
		{
			return await this.Post<T>(this.ServerUrlWithoutApiV, this.ApiVersion, path, postData, timeoutSeconds);
		}

		protected async Task<T> Post<T>(string baseUrl, string apiVersion, string path, object postData, int timeoutSeconds = 70)
		{
			try
			{
				using var client = CreateClient(timeoutSeconds);

				var request = new HttpRequestMessage(HttpMethod.Post, string.Join("", baseUrl, apiVersion, path));
				SetRequestContent(request, postData);
				var response = await client.SendAsync(request);
				// No status check here, unlike the authenticated calls, so the body of an error
				// response is still deserialized into T.
				var responseAsString = await response.Content.ReadAsStringAsync();
				try
				{
					var result = JsonConvert.DeserializeObject<T>(responseAsString);
					return result;
				}
				catch (Exception e)
				{
					throw new Exception("PostException", e);
				}
			}
			catch (Exception)
			{
				return default(T);
			}
		}

		/// <summary>
		/// Flurl joins ServerURL and path as segments and adds each parameter as a query pair; a
		/// non-success status, like any other failure, gives default(T).
		/// </summary>
		protected async Task<T> AuthenticatedGet<T>(string path, List<KeyValuePair<string, string>> parameters = null, int timeoutSeconds = 70) where T : new()
		{
			try
			{
				using var client = CreateClient(timeoutSeconds);
				var requestUri = new Flurl.Url(ServerURL);
				requestUri.AppendPathSegment(path);
				if (parameters != null)
				{
					foreach (var param in parameters)
					{
						requestUri.QueryParams.Add(param.Key, param.Value);
					}
				}
				var request = new HttpRequestMessage(HttpMethod.Get, new Uri(requestUri));
				var authToken = await GetAuthToken();
				request.Headers.Add("authToken", String.Format("{0}", authToken));
				try
				{
					var response = await client.SendAsync(request);
					response.EnsureSuccessStatusCode();
					var responseMessage = await response.Content.ReadAsStringAsync();
					var result = JsonConvert.DeserializeObject<T>(responseMessage);
					return result;

				}
				catch (Exception e)
				{
					throw new Exception("AuthenticatedGetException", e);
				}
			}
			catch (Exception)
			{
				return default(T);
			}
		}

		/// <summary>
		/// Each request gets its own client, disposed by the caller's using declaration.
		/// </summary>
		private static HttpClient CreateClient(int timeoutSeconds)
		{
			var client = new HttpClient{ Timeout = TimeSpan.FromSeconds(timeoutSeconds) };
			client.DefaultRequestHeaders.Add("Accept", "application/json");
			return client;
		}

		private static void SetRequestContent(HttpRequestMessage request, object contentData)
		{
			if (contentData != null)
			{
				request.Content = new StringContent(JsonConvert.SerializeObject(contentData), Encoding.UTF8, "application/json");
			}
			else
			{
				// Even without data the request carries an empty JSON-typed body, so a
				// Content-Type header is still sent.
				request.Content = new StringContent(string.Empty, Encoding.UTF8, "application/json");
			}
		}

		/// <summary>
		/// Reuses the stored token while IsValid holds; an expired one is deleted, and a missing
		/// one is replaced by fetching with ApiUserName and ApiPassword and storing the result.
		/// </summary>
		private async Task<string> GetAuthToken() { 
			var authTokenRepository = Mvx.Resolve<IAuthTokenRepository>();
			var authTokenService = Mvx.Resolve<IRegistrationService>();

			var token = await authTokenRepository.GetAuthToken();
			if (token != null && !token.IsValid())
			{
				await authTokenRepository.DeleteAuthToken();
				token = null;
			}

			if (token == null)
			{
				token = await authTokenService.FetchAuthToken(ApiUserName, ApiPassword);
				await authTokenRepository.StoreAuthToken(token);
			}

			// A null fetch result ends this call in an exception, which the calling request method
			// turns into default(T).
			return token.Token;
		}
	}
}
