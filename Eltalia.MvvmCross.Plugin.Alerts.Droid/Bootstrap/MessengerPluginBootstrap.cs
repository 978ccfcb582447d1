/*
 * Loads the MvvmCross Messenger plugin on Android through the generic bootstrap base class.
 */
using MvvmCross.Platform;
using MvvmCross.Platform.Plugins;

namespace Eltalia.MvvmCross.Plugin.Alerts.Droid.Bootstrap
{
    public class MessengerPluginBootstrap : MvxPluginBootstrapAction<global::MvvmCross.Plugins.Messenger.PluginLoader>
    {
    }
}
