/*
 * Starts the real app through HostSetup directly, without AppSession, on a data folder unique to
 * each test-class instance. xUnit creates a new instance for each test, so every test gets its own
 * folder. The address is a loopback port with nothing listening, so no server data arrives.
 * Dispose removes the folder afterwards.
 */
using System;
using System.IO;
using System.Linq;
using MvvmCross.Platform;
using RENSARIX.Core.ViewModels;
using RENSARIX.Host;
using Xunit;

namespace RENSARIX.Tests
{
    /// <summary>
    /// The real App started through the console host's setup (stubs/Host), on an empty temp data
    /// folder and a loopback address where nothing listens (the app swallows the failed calls).
    /// </summary>
    public class HostTests : IDisposable
    {
        /// <summary>
        /// The "N" format gives 32 hex digits with no hyphens, so the folder name stays a single
        /// plain path segment.
        /// </summary>
        private readonly string _data = Path.Combine(Path.GetTempPath(), "rensarix-host-tests-" + Guid.NewGuid().ToString("N"));

        private HostSetup StartHost()
        {
            // Output goes to TextWriter.Null because these tests look only at the presenter.
            var options = new HostOptions { Server = "http://127.0.0.1:9", DataFolder = _data };
            var host = new HostSetup(options, TextWriter.Null);
            host.Start();
            return host;
        }

        [Fact]
        public void FirstStartShowsWelcome()
        {
            var host = StartHost();

            Assert.IsType<WelcomeViewModel>(host.Presenter.Top);
            // On a first start the welcome screen is the only screen on the stack.
            Assert.Single(host.Presenter.Stack);
        }

        [Fact]
        public void StartAfterTutorialShowsDashboardWithFiveTabs()
        {
            var first = StartHost();
            // The flag is set through the first host and stored in the shared data folder; the
            // second host reads it on start.
            first.Run(() => Mvx.Resolve<IProfile>().IsTutorialCompleted = true);

            var host = StartHost();

            var dashboard = Assert.IsType<DashboardViewModel>(host.Presenter.Top);
            // The dashboard requests five tabs, selects tab 0 and shows Home in it.
            Assert.Equal(5, dashboard.TabViewModelRequests.Count());
            Assert.Equal(0, dashboard.SelectedTab);
            Assert.IsType<HomeViewModel>(host.Presenter.TabViewModel(dashboard, 0));
        }

        public void Dispose()
        {
            // DirectoryNotFoundException derives from IOException, so a folder that was never
            // created is ignored as well.
            try { Directory.Delete(_data, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
        }
    }
}
