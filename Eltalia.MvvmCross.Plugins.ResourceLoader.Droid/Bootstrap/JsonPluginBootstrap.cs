/*
 * Has MvvmCross load the Json plugin's PluginLoader; the empty body leaves loading to the generic
 * base class.
 */
using MvvmCross.Plugins.File;
using MvvmCross.Platform.Plugins;
using MvvmCross.Platform;
using MvvmCross.Plugins.Json;

namespace Eltalia.MvvmCross.Plugins.ResourceLoader.Droid.Bootstrap
{
	public class JsonPluginBootstrap : MvxPluginBootstrapAction<global::MvvmCross.Plugins.Json.PluginLoader>
	{
	}
}
