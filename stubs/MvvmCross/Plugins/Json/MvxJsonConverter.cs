// A small stand-in for MvvmCross written for this project: the JSON plugin, over Newtonsoft.Json's default settings.

using System;
using MvvmCross.Platform;
using MvvmCross.Platform.Platform;
using MvvmCross.Platform.Plugins;
using Newtonsoft.Json;

namespace MvvmCross.Plugins.Json
{
    /// <summary>JsonConvert with its default settings (so constructor-parameter matching works).</summary>
    public class MvxJsonConverter : IMvxJsonConverter
    {
        public string SerializeObject(object toSerialise)
        {
            return JsonConvert.SerializeObject(toSerialise);
        }

        public T DeserializeObject<T>(string inputText)
        {
            return JsonConvert.DeserializeObject<T>(inputText);
        }

        public object DeserializeObject(Type type, string inputText)
        {
            return JsonConvert.DeserializeObject(inputText, type);
        }
    }

    /// <summary>Registers an MvxJsonConverter as IMvxJsonConverter, unless the current container already has one.</summary>
    public class PluginLoader : IMvxPluginLoader
    {
        public static readonly PluginLoader Instance = new PluginLoader();

        public void EnsureLoaded()
        {
            if (!Mvx.CanResolve<IMvxJsonConverter>())
            {
                Mvx.RegisterSingleton<IMvxJsonConverter>(new MvxJsonConverter());
            }
        }
    }
}
