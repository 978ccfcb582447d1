/*
 * Registers a plugin loader that, once the platform ILocalization is registered, copies its
 * culture into Localization and has it apply its locale.
 */
using MvvmCross.Platform;
using MvvmCross.Platform.Converters;
using MvvmCross.Platform.Plugins;

namespace Eltalia.MvvmCross.Plugins.Localization
{
    public class PluginLoader
        : IMvxPluginLoader
    {
        public static readonly PluginLoader Instance = new PluginLoader();

        public void EnsureLoaded()
        {
            Mvx.Resolve<IMvxPluginManager>().EnsurePlatformAdaptionLoaded<PluginLoader>();
            Mvx.CallbackWhenRegistered<ILocalization>( plugin =>
            {
                Localization.CurrentCultureInfo = plugin.GetCurrentCultureInfo();
                // Unlike Localization.SetLocale, this does not clear the string cache.
                plugin.SetLocale();
            } );
        }
    }
}
