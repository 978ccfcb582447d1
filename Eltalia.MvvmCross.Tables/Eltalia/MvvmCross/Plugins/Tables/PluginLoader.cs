/*
 * Plugin entry point: EnsureLoaded asks the MvvmCross plugin manager to load this plugin's
 * platform adaptation, using the shared Instance.
 */
namespace Eltalia.MvvmCross.Plugins.Tables

{
    using global::MvvmCross.Platform;
    using global::MvvmCross.Platform.Plugins;

    public class PluginLoader : IMvxPluginLoader
    {
        public static readonly PluginLoader Instance = new PluginLoader();

        public void EnsureLoaded()
        {
            Mvx.Resolve<IMvxPluginManager>().EnsurePlatformAdaptionLoaded<PluginLoader>();
        }
    }
}
