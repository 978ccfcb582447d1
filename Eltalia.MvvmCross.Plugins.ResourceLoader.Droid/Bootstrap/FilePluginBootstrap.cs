/*
 * Bootstrap action that has MvvmCross load the File plugin's PluginLoader; the generic base class
 * does all the work.
 */
using MvvmCross.Plugins.File;
using MvvmCross.Platform.Plugins;
using MvvmCross.Platform;

namespace Eltalia.MvvmCross.Plugins.ResourceLoader.Droid.Bootstrap
{
	public class FilePluginBootstrap : MvxPluginBootstrapAction<global::MvvmCross.Plugins.File.PluginLoader>
	{
	}
}
