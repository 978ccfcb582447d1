// A small stand-in for MvvmCross written for this project: plugin loaders, platform adaptations and
// the bootstrap actions that run the loaders.

using System;
using System.Collections.Generic;
using System.Reflection;

namespace MvvmCross.Platform.Plugins
{
    /// <summary>The portable half of a plugin. Implementations have a public static readonly Instance field.</summary>
    public interface IMvxPluginLoader
    {
        void EnsureLoaded();
    }

    /// <summary>A plugin's platform half (its "platform adaptation"); Load registers its services.</summary>
    public interface IMvxPlugin
    {
        void Load();
    }

    public interface IMvxPluginManager
    {
        /// <summary>Loads the platform adaptation added for the loader type, once; does nothing if none was added.</summary>
        void EnsurePlatformAdaptionLoaded<T>() where T : IMvxPluginLoader;
    }

    /// <summary>
    /// The plugin manager. The platform (the host) adds a platform adaptation per loader type;
    /// EnsurePlatformAdaptionLoaded then calls that plugin's Load once.
    /// </summary>
    public class MvxPluginManager : IMvxPluginManager
    {
        private readonly object _gate = new object();
        private readonly Dictionary<Type, IMvxPlugin> _adaptions = new Dictionary<Type, IMvxPlugin>();
        private readonly HashSet<Type> _loaded = new HashSet<Type>();

        public void AddPlatformAdaption<TLoader>(IMvxPlugin plugin) where TLoader : IMvxPluginLoader
        {
            AddPlatformAdaption(typeof(TLoader), plugin);
        }

        /// <summary>Adds (or replaces) the platform adaptation of a loader type; a replaced one is loaded again on the next ensure.</summary>
        public void AddPlatformAdaption(Type loaderType, IMvxPlugin plugin)
        {
            if (loaderType == null)
            {
                throw new ArgumentNullException(nameof(loaderType));
            }
            if (plugin == null)
            {
                throw new ArgumentNullException(nameof(plugin));
            }

            lock (_gate)
            {
                _adaptions[loaderType] = plugin;
                _loaded.Remove(loaderType);
            }
        }

        public void EnsurePlatformAdaptionLoaded<T>() where T : IMvxPluginLoader
        {
            IMvxPlugin plugin;
            lock (_gate)
            {
                if (_loaded.Contains(typeof(T)) || !_adaptions.TryGetValue(typeof(T), out plugin))
                {
                    return;
                }
                _loaded.Add(typeof(T));
            }
            plugin.Load();
        }
    }

    /// <summary>Runs a plugin loader: calls EnsureLoaded on the loader's static Instance field.</summary>
    public class MvxPluginBootstrapAction<TLoader> where TLoader : IMvxPluginLoader
    {
        public virtual void Run()
        {
            var loaderType = typeof(TLoader);
            object instance = null;

            var field = loaderType.GetField("Instance", BindingFlags.Public | BindingFlags.Static);
            if (field != null)
            {
                instance = field.GetValue(null);
            }
            else
            {
                var property = loaderType.GetProperty("Instance", BindingFlags.Public | BindingFlags.Static);
                if (property != null)
                {
                    instance = property.GetValue(null);
                }
            }

            var loader = instance as IMvxPluginLoader;
            if (loader == null)
            {
                throw new InvalidOperationException("MvxPluginBootstrapAction: " + loaderType.FullName + " has no public static Instance.");
            }
            loader.EnsureLoaded();
        }
    }

    /// <summary>
    /// Adds a new TPlugin as the platform adaptation of TLoader, then runs the loader. If the
    /// registered plugin manager is not an MvxPluginManager, the plugin is loaded directly.
    /// </summary>
    public class MvxLoaderPluginBootstrapAction<TLoader, TPlugin> : MvxPluginBootstrapAction<TLoader>
        where TLoader : IMvxPluginLoader
        where TPlugin : IMvxPlugin, new()
    {
        public override void Run()
        {
            var plugin = new TPlugin();
            var manager = Mvx.Resolve<IMvxPluginManager>() as MvxPluginManager;
            if (manager != null)
            {
                manager.AddPlatformAdaption<TLoader>(plugin);
            }
            else
            {
                plugin.Load();
            }
            base.Run();
        }
    }
}
