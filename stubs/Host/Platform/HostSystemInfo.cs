// Stands in for the SystemInfo plugin's Android half: ISystemInfo.OSName names this machine's OS
// (the phone would give "Android" and its version).

using System.Runtime.InteropServices;
using Eltalia.MvvmCross.Plugins.SystemInfo;

namespace RENSARIX.Host.Platform
{
    public class HostSystemInfo : ISystemInfo
    {
        public string OSName
        {
            get { return RuntimeInformation.OSDescription; }
        }
    }
}
