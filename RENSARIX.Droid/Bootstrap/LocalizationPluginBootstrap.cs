/*
 * Registers the localization plugin loader with MvvmCross bootstrapping through the generic base
 * type alone.
 */
using MvvmCross.Platform.Plugins;

using Eltalia.MvvmCross.Plugins.Localization;

namespace RENSARIX.Droid.Bootstrap
{
    public class LocalizationPluginBootstrap
        : MvxPluginBootstrapAction<Eltalia.MvvmCross.Plugins.Localization.PluginLoader>
    {
    }
}
