/*
 * Android plugin entry point: when MvvmCross calls Load, it registers an Android ResourceLoader as
 * the IResourceLoader singleton.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Eltalia.MvvmCross.Plugins.ResourceLoader;
using MvvmCross.Platform;
using MvvmCross.Platform.Plugins;
using MvvmCross.Platform.Platform;
using MvvmCross.Platform.IoC;

namespace Eltalia.MvvmCross.Plugins.ResourceLoader.Droid
{
    public class Plugin : IMvxPlugin
    {
        public void Load()
        {
            // The instance is created eagerly here, so every resolve of IResourceLoader returns
            // this same object.
            Mvx.RegisterSingleton<IResourceLoader>(new ResourceLoader());
        }
    }
}
