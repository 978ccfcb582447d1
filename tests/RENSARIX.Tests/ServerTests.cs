/*
 * Runs the app's registration, quiz and notification services against a server hosted in the test
 * process, checking both what the services return and what the server's shared ServerState holds.
 * InitializeAsync sets up the MvvmCross container, points the persistent cache at this instance's
 * temp directory, registers the repositories and a fixed system info, then starts the server.
 * DisposeAsync stops the server and removes the directory. StartServer sets the static
 * BaseService.ServerAddress, so services built afterwards reach this instance, while RawGet skips
 * the services to probe the server's token checks directly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;
using Akavache.Sqlite3;
using Eltalia.MvvmCross.Plugins.SystemInfo;
using Microsoft.AspNetCore.Builder;
using MvvmCross.Platform;
using MvvmCross.Platform.IoC;
using RENSARIX.Common.Models;
using RENSARIX.Core;
using RENSARIX.Repository;
using RENSARIX.Repository.Notifications;
using RENSARIX.Server;
using Xunit;

namespace RENSARIX.Tests
{
    /// <summary>
    /// The app's own services (RegistrationService, QuizzService, NotificationService over BaseService)
    /// against the stand-in server, started in-process on a free loopback port for each test.
    /// </summary>
    public class ServerTests : IAsyncLifetime
    {
        private const string User = "mobileApp";
        private const string Password = "<API_PASSWORD>";

        /// <summary>
        /// Passed into the server, so tests can read the push registrations and tokens the server
        /// holds; it belongs to the test instance, so it outlives a stop and restart of the server.
        /// </summary>
        private readonly ServerState _state = new ServerState();
        /// <summary>
        /// The Guid suffix gives each test instance its own cache directory, so SQLite files from
        /// different tests never share a path.
        /// </summary>
        private readonly string _tempDir = Path.Combine(Path.GetTempPath(), "rensarix-server-tests-" + Guid.NewGuid().ToString("N"));
        private WebApplication _server;
        private string _address;

        /// <summary>
        /// Registered as ISystemInfo so the OS name sent with a push registration is known; the
        /// push test expects "TestOS" in the server's record.
        /// </summary>
        private sealed class TestSystemInfo : ISystemInfo
        {
            public string OSName => "TestOS";
        }

        public Task InitializeAsync()
        {
            MvxSimpleIoCContainer.Initialize();
            // The cache file lives under _tempDir, which DisposeAsync deletes.
            CacheConfig.NormalCache = new SQLitePersistentBlobCache(Path.Combine(_tempDir, "cache.db"));
            Mvx.RegisterType<INotificationsRepository, NotificationsRepository>();
            Mvx.RegisterType<IProfileRepository, ProfileRepository>();
            Mvx.RegisterType<IAuthTokenRepository, AuthTokenRepository>();
            Mvx.RegisterSingleton<ISystemInfo>(new TestSystemInfo());
            // Built on its first Resolve and then shared for the rest of the test.
            Mvx.LazyConstructAndRegisterSingleton<IRegistrationService, RegistrationService>();
            // An hour-long token lifetime keeps tokens valid through ordinary tests; the expiry
            // test restarts with a shorter one.
            return StartServer(TimeSpan.FromMinutes(60));
        }

        public async Task DisposeAsync()
        {
            await StopServer();
            // Directory-not-found and locked-file errors are IOExceptions, so neither fails
            // teardown.
            try { Directory.Delete(_tempDir, true); } catch (IOException) { }
        }

        private async Task StartServer(TimeSpan tokenLifetime)
        {
            // Port 0 lets the OS pick a free loopback port; the listener is stopped straight away
            // so the server can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            var options = new ServerOptions { Port = port, User = User, Password = Password, TokenLifetime = tokenLifetime };
            // TextWriter.Null discards the server's log output.
            _server = ServerApp.Create(options, TextWriter.Null, _state);
            await _server.StartAsync();
            _address = "http://127.0.0.1:" + port;
            // Static, so it is set again on each start because the port changes between starts.
            BaseService.ServerAddress = _address;
        }

        private async Task StopServer()
        {
            // The null check and the reset below let the expiry test stop the server itself and
            // DisposeAsync stop it again without error.
            if (_server == null) return;
            await _server.StopAsync();
            await _server.DisposeAsync();
            _server = null;
        }

        private async Task<HttpStatusCode> RawGet(string path, string token)
        {
            using var client = new HttpClient();
            var request = new HttpRequestMessage(HttpMethod.Get, _address + "/v1" + path);
            // A null token sends no header at all, which tests the missing-token refusal.
            if (token != null) request.Headers.Add("authToken", token);
            return (await client.SendAsync(request)).StatusCode;
        }

        [Fact]
        public async Task FetchAuthToken_GivesAValidServerTokenForTheAccountOnly()
        {
            var service = Mvx.Resolve<IRegistrationService>();

            var token = await service.FetchAuthToken(User, Password);

            Assert.NotNull(token);
            Assert.True(token.IsValid());
            Assert.True(_state.IsValidToken(token.Token));
            // A wrong password or another account name yields null rather than an exception.
            Assert.Null(await service.FetchAuthToken(User, "wrong"));
            Assert.Null(await service.FetchAuthToken("someoneElse", Password));
        }

        [Fact]
        public async Task RegisterAndUnregisterPushId_KeepTheServerRegistrationsInStep()
        {
            var service = Mvx.Resolve<IRegistrationService>();
            var localRegistration = Mvx.Resolve<INotificationsRepository>();

            var status = await service.RegisterPushId("push-1");

            Assert.True(status.IsSuccess());
            // Compares the push id, active flag and OS name recorded by the server.
            Assert.Equal(new PushRegistration("push-1", true, "TestOS"), _state.Registrations["push-1"]);

            // RegisterStatus true (the app is out of date and schedules local reminders): paused, kept both sides.
            await service.UnregisterPushId(true);
            Assert.False(_state.Registrations["push-1"].Active);
            Assert.Equal("push-1", (await localRegistration.GetCurrentRegistration()).PushId);

            // Without the argument the registration is removed both on the server and locally.
            await service.UnregisterPushId();
            Assert.False(_state.Registrations.ContainsKey("push-1"));
            Assert.Null(await localRegistration.GetCurrentRegistration());
        }

        [Fact]
        public async Task QuizzService_ReadsTheServerQuizzesAndTheirQuestions()
        {
            var service = new QuizzService();

            var quizzes = await service.GetQuizzes();
            var questions = await service.GetQuestions("quiz-cards");

            // The server's listing order is asserted, so quizzes[1] is "quiz-cards".
            Assert.Equal(new[] { "quiz-phishing", "quiz-cards", "quiz-records" }, quizzes.Select(q => q.QuizzId));
            Assert.Equal("Cards and accounts", quizzes[1].Title);
            Assert.Equal(new[] { "cards-1", "cards-2", "cards-3", "cards-4" }, questions.Select(q => q.Id));
            Assert.Equal(new[] { AnswerType.OK, AnswerType.Redeem, AnswerType.Skip }, questions[0].Answers.Select(a => a.AnswerType));
            Assert.All(questions.SelectMany(q => q.Answers), a => Assert.False(string.IsNullOrEmpty(a.Explanation)));
            // An unknown quiz id gives null, not an empty list.
            Assert.Null(await service.GetQuestions("no-such-quiz"));
        }

        [Fact]
        public async Task NotificationService_ReadsAllOneOrSomeNotifications()
        {
            var service = new NotificationService(Mvx.Resolve<INotificationsRepository>());

            var all = await service.GetAllNotifications();
            var one = await service.GetNotification("1002");
            var some = await service.GetNotifications(new List<string> { "1003", "unknown" });

            Assert.Equal(new[] { "1001", "1002", "1003" }, all.Select(n => n.Id));
            Assert.Equal(1794322800000L, all[0].DateSent);
            Assert.Equal("Holiday shopping card skimmers", one.MessageTitle);
            Assert.Equal("San Diego, CA", one.Location);
            // Unknown ids are left out rather than returned as nulls.
            Assert.Equal(new[] { "1003" }, some.Select(n => n.Id));
            Assert.Null(await service.GetNotification("unknown"));
        }

        [Fact]
        public async Task ExpiredOrMissingToken_IsRefused_AndBaseServiceFetchesANewOne()
        {
            await StopServer();
            // A 2-second token lifetime lets expiry happen within the test; _state is kept across
            // the restart.
            await StartServer(TimeSpan.FromSeconds(2));
            var service = new NotificationService(Mvx.Resolve<INotificationsRepository>());
            var tokens = Mvx.Resolve<IAuthTokenRepository>();

            Assert.Equal(HttpStatusCode.Unauthorized, await RawGet("/notifications", null));
            Assert.Equal(HttpStatusCode.Unauthorized, await RawGet("/notifications", "never-issued"));

            // The service obtains a token itself for this call; that token is then read from the
            // repository and checked raw.
            Assert.Equal(3, (await service.GetAllNotifications()).Count);
            var first = (await tokens.GetAuthToken()).Token;
            Assert.Equal(HttpStatusCode.OK, await RawGet("/notifications", first));

            // Waiting 2.2 s passes the 2 s lifetime with some margin, so the first token has
            // expired on the server.
            await Task.Delay(TimeSpan.FromSeconds(2.2));
            Assert.Equal(HttpStatusCode.Unauthorized, await RawGet("/notifications", first));

            // Succeeds only because BaseService fetches a new token after the refusal; NotEqual
            // confirms a fresh token was stored.
            Assert.Equal(3, (await service.GetAllNotifications()).Count);
            var second = (await tokens.GetAuthToken()).Token;
            Assert.NotEqual(first, second);
        }
    }
}
