namespace Eltalia.MvvmCross.Plugins.SystemInfo
{
    #region PluginLoader

    public class PluginLoader
        : global::MvvmCross.Platform.Plugins.IMvxPluginLoader
    {
        public static readonly PluginLoader Instance = new PluginLoader();

        public void EnsureLoaded()
        {
            var manager = global::MvvmCross.Platform.Mvx.Resolve<global::MvvmCross.Platform.Plugins.IMvxPluginManager>();
            manager.EnsurePlatformAdaptionLoaded<PluginLoader>();
        }
    }

    #endregion
    #region ISystemInfo

    public interface ISystemInfo
    {
        string OSName { get; }
    }

    #endregion
}
