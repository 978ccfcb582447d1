// Stands in for the Android halves of the Share plugin (Eltalia.MvvmCross.Plugins.Share/MvxShareTask.cs, an ACTION_SEND
// intent), the PhoneCall plugin (a dial intent) and the WebBrowser plugin (an ACTION_VIEW intent):
// each prints what the phone would share, dial or open, and keeps it in a public list for tests.

using System.Collections.Generic;
using System.IO;
using Eltalia.MvvmCross.Plugins.Share;
using MvvmCross.Plugins.PhoneCall;
using MvvmCross.Plugins.WebBrowser;

namespace RENSARIX.Host.Platform
{
    public class HostShareTask : IMvxShareTask
    {
        private readonly TextWriter _output;

        public HostShareTask(TextWriter output)
        {
            _output = output;
        }

        /// <summary>Each share's text (ShareLink: "title | message link").</summary>
        public List<string> Shared { get; } = new List<string>();

        public void ShareShort(string message)
        {
            Record(message ?? string.Empty);
        }

        public void ShareLink(string title, string message, string link)
        {
            Record((title ?? string.Empty) + " | " + message + " " + link);
        }

        private void Record(string text)
        {
            lock (Shared) { Shared.Add(text); }
            _output.WriteLine("[share] " + text);
        }
    }

    public class HostPhoneCallTask : IMvxPhoneCallTask
    {
        private readonly TextWriter _output;

        public HostPhoneCallTask(TextWriter output)
        {
            _output = output;
        }

        /// <summary>Each dialled number.</summary>
        public List<string> Dialled { get; } = new List<string>();

        public void MakePhoneCall(string name, string number)
        {
            lock (Dialled) { Dialled.Add(number); }
            _output.WriteLine("[dial] " + number + (string.IsNullOrEmpty(name) ? string.Empty : " (" + name + ")"));
        }
    }

    public class HostWebBrowserTask : IMvxWebBrowserTask
    {
        private readonly TextWriter _output;

        public HostWebBrowserTask(TextWriter output)
        {
            _output = output;
        }

        /// <summary>Each opened address.</summary>
        public List<string> Opened { get; } = new List<string>();

        public void ShowWebPage(string url)
        {
            lock (Opened) { Opened.Add(url); }
            _output.WriteLine("[browser] " + url);
        }
    }
}
