/*
 * Empty subclasses that each name one plugin loader for MvvmCross to bootstrap, so all their
 * behaviour comes from the generic base types. MvxPluginBootstrapAction takes only the shared
 * loader. MvxLoaderPluginBootstrapAction also names an Android plugin type, pairing the shared
 * loader with a Droid implementation. Adding a plugin means adding one more such subclass of the
 * matching form.
 */
using MvvmCross.Platform;
using MvvmCross.Platform.Plugins;

namespace RENSARIX.Droid.Bootstrap
{
    public class TablePluginBootstrap
        : MvxPluginBootstrapAction<Eltalia.MvvmCross.Plugins.Tables.PluginLoader>
    {
    }
    
    /// <summary>
    /// Uses the two-type form to pair the shared resource loader with its Droid plugin type.
    /// </summary>
    public class ResourceLoaderPluginBootstrap
        : MvxLoaderPluginBootstrapAction<Eltalia.MvvmCross.Plugins.ResourceLoader.PluginLoader,
                    Eltalia.MvvmCross.Plugins.ResourceLoader.Droid.Plugin>
    {
    }
    
    /// <summary>
    /// Also uses the two-type form, so the value converters plugin gets its Droid plugin type
    /// alongside the shared loader.
    /// </summary>
    public class ValueConvertersPluginBootstrap
        : MvxLoaderPluginBootstrapAction<Eltalia.MvvmCross.Plugins.ValueConverters.PluginLoader,
                    Eltalia.MvvmCross.Plugins.ValueConverters.Droid.Plugin>
    {
    }

    public class SharePluginBootstrap
        : MvxPluginBootstrapAction<Eltalia.MvvmCross.Plugins.Share.PluginLoader>
    {
    }

    /// <summary>
    /// Supplies the IMvxMessenger that NotificationsFragment resolves through Mvx.Resolve to
    /// receive refresh messages.
    /// </summary>
    public class MessengerPluginBootstrap
        : MvxPluginBootstrapAction<MvvmCross.Plugins.Messenger.PluginLoader>
    {
    }

    public class DownloadCachePluginBootstrap
        : MvxPluginBootstrapAction<MvvmCross.Plugins.DownloadCache.PluginLoader>
    {
    }
    
    public class FilePluginBootstrap
        : MvxPluginBootstrapAction<MvvmCross.Plugins.File.PluginLoader>
    {
    }

    public class JsonPluginBootstrap
        : MvxPluginBootstrapAction<MvvmCross.Plugins.Json.PluginLoader>
    {
    }

    public class PhoneCallPluginBootstrap
        : MvxPluginBootstrapAction<MvvmCross.Plugins.PhoneCall.PluginLoader>
    {
    }

    public class WebBrowserPluginBootstrap
        : MvxPluginBootstrapAction<MvvmCross.Plugins.WebBrowser.PluginLoader>
    {
    }

    public class SqlitePluginBootstrap
        : MvxPluginBootstrapAction<MvvmCross.Plugins.Sqlite.PluginLoader>
    {
    }

    public class VisibilityPluginBootstrap
        : MvxPluginBootstrapAction<MvvmCross.Plugins.Visibility.PluginLoader>
    {
    }

    public class SystemInfoPluginBootstrap
        : MvxPluginBootstrapAction<Eltalia.MvvmCross.Plugins.SystemInfo.PluginLoader>
    {
    }
}
