/*
 * Plugin load registers one MvxShareTask instance as the IMvxShareTask singleton.
 */
using MvvmCross.Platform;
using MvvmCross.Platform.Plugins;

namespace Eltalia.MvvmCross.Plugins.Share
{
	public class Plugin : IMvxPlugin
	{
		public void Load()
		{
			Mvx.RegisterSingleton<IMvxShareTask>(new MvxShareTask());
		}
	}
}
