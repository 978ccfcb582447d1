// Stands in for the plugins' Android platform halves (the ".Droid" Plugin classes whose Load
// registers the platform services): each host plugin registers the host's service instead.

using Eltalia.MvvmCross.Plugins.Localization;
using Eltalia.MvvmCross.Plugins.ResourceLoader;
using Eltalia.MvvmCross.Plugins.Share;
using Eltalia.MvvmCross.Plugins.SystemInfo;
using MvvmCross.Platform;
using MvvmCross.Platform.Plugins;
using MvvmCross.Plugins.File;
using MvvmCross.Plugins.PhoneCall;
using MvvmCross.Plugins.WebBrowser;

namespace RENSARIX.Host.Platform
{
    /// <summary>File plugin: an MvxFolderFileStore over the data folder, as IMvxFileStore and IMvxFileStoreAsync.</summary>
    public class FilePlugin : IMvxPlugin
    {
        private readonly string _dataFolder;

        public FilePlugin(string dataFolder)
        {
            _dataFolder = dataFolder;
        }

        public void Load()
        {
            // Files here live under the given data folder, whereas the Android File plugin roots
            // its store in the app's private files directory.
            var store = new MvxFolderFileStore(_dataFolder);
            Mvx.RegisterSingleton<IMvxFileStore>(store);
            Mvx.RegisterSingleton<IMvxFileStoreAsync>(store);
        }
    }

    /// <summary>Registers one ready-made service instance as TService.</summary>
    public class ServicePlugin<TService> : IMvxPlugin where TService : class
    {
        private readonly TService _service;

        public ServicePlugin(TService service)
        {
            _service = service;
        }

        public TService Service
        {
            get { return _service; }
        }

        public void Load()
        {
            // Registers the instance handed in by the host, whereas the Android plugins construct
            // their own platform service in Load.
            Mvx.RegisterSingleton<TService>(_service);
        }
    }

    public class PhoneCallPlugin : ServicePlugin<IMvxPhoneCallTask>
    {
        public PhoneCallPlugin(HostPhoneCallTask task) : base(task) { }
    }

    public class WebBrowserPlugin : ServicePlugin<IMvxWebBrowserTask>
    {
        public WebBrowserPlugin(HostWebBrowserTask task) : base(task) { }
    }

    public class LocalizationPlugin : ServicePlugin<ILocalization>
    {
        public LocalizationPlugin(HostLocalization localization) : base(localization) { }
    }

    public class SystemInfoPlugin : ServicePlugin<ISystemInfo>
    {
        public SystemInfoPlugin(HostSystemInfo systemInfo) : base(systemInfo) { }
    }

    public class ResourceLoaderPlugin : ServicePlugin<IResourceLoader>
    {
        public ResourceLoaderPlugin(HostResourceLoader loader) : base(loader) { }
    }

    public class SharePlugin : ServicePlugin<IMvxShareTask>
    {
        public SharePlugin(HostShareTask task) : base(task) { }
    }
}
