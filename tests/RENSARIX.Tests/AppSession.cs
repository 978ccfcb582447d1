using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Microsoft.AspNetCore.Builder;
using MvvmCross.Core.ViewModels;
using RENSARIX.Host;
using RENSARIX.Server;

namespace RENSARIX.Tests
{
    /// <summary>
    /// The whole program as a person runs it: the stand-in server on a free loopback port with its
    /// sample data, and the real App started through the console host on a fresh data folder.
    /// Commands are the host's typed commands; Restart starts the app again on the same data.
    /// </summary>
    public sealed class AppSession : IDisposable
    {
        private readonly WebApplication _server;
        private readonly StringWriter _output = new StringWriter();

        public AppSession(bool tutorialDone = false)
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            ServerState = new ServerState();
            _server = ServerApp.Create(new ServerOptions { Port = port }, TextWriter.Null, ServerState);
            _server.StartAsync().GetAwaiter().GetResult();
            ServerAddress = "http://127.0.0.1:" + port;
            DataFolder = Path.Combine(Path.GetTempPath(), "rensarix-session-" + Guid.NewGuid().ToString("N"));
            Restart();
            if (tutorialDone)
            {
                Host.Run(() => MvvmCross.Platform.Mvx.Resolve<RENSARIX.Core.ViewModels.IProfile>().IsTutorialCompleted = true);
                Restart();
            }
        }

        public string ServerAddress { get; }

        public string DataFolder { get; }

        public ServerState ServerState { get; }

        public HostSetup Host { get; private set; }

        public CommandInterpreter Commands { get; private set; }

        /// <summary>What the host printed since the last command.</summary>
        public string Output { get; private set; }

        /// <summary>The view model a person sees: the top screen, or a dashboard's open tab.</summary>
        public IMvxViewModel Screen => Host.Presenter.Active;

        public T ScreenAs<T>() where T : class => Screen as T ?? throw new InvalidOperationException("The screen is " + Screen?.GetType().Name + ", not " + typeof(T).Name + ":\n" + Output);

        public void Restart()
        {
            Host = new HostSetup(new HostOptions { Server = ServerAddress, DataFolder = DataFolder }, _output);
            Host.Start();
            Commands = new CommandInterpreter(Host, _output);
            TakeOutput();
        }

        /// <summary>Runs one typed command, as a person would type it, and returns what was printed.</summary>
        public string Do(string command)
        {
            Commands.Execute(command);
            return TakeOutput();
        }

        private string TakeOutput()
        {
            Output = _output.ToString();
            _output.GetStringBuilder().Clear();
            return Output;
        }

        public void Dispose()
        {
            _server.StopAsync().GetAwaiter().GetResult();
            try { Directory.Delete(DataFolder, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
        }
    }
}
