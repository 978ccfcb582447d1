/*
 * Registers this value-converter plugin with MvvmCross by resolving the plugin manager and asking
 * it to load the platform adaptation tied to this loader.
 */
using MvvmCross.Platform.Plugins;

namespace Eltalia.MvvmCross.Plugins.ValueConverters
{
    public class PluginLoader : IMvxPluginLoader
    {
        public static readonly PluginLoader Instance = new PluginLoader();

        public void EnsureLoaded()
        {
            var manager = global::MvvmCross.Platform.Mvx.Resolve<IMvxPluginManager>();
            manager.EnsurePlatformAdaptionLoaded<PluginLoader>();
        }
    }
}
