/*
 * Plugin entry point: EnsureLoaded resolves the MvvmCross plugin manager and has it load this
 * plugin's platform adaptation.
 */
using MvvmCross.Platform;
using MvvmCross.Platform.Plugins;

namespace Eltalia.MvvmCross.Plugins.ResourceLoader
{
    public class PluginLoader : IMvxPluginLoader
    {
        public static readonly PluginLoader Instance = new PluginLoader();

        public void EnsureLoaded()
        {
            Mvx.Resolve<IMvxPluginManager>().EnsurePlatformAdaptionLoaded<PluginLoader>();
        }
    }
}
