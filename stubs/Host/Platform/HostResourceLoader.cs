// Stands in for the ResourceLoader plugin's Android half (Eltalia.MvvmCross.Plugins.ResourceLoader.Droid/ResourceLoader.cs): resources are
// read from the Assets folder of the Droid project instead of the APK's assets, and the local cache
// (cache.db) lives in the host's data folder instead of the app's private files folder.

using System.IO;
using System.Threading.Tasks;
using Eltalia.MvvmCross.Plugins.ResourceLoader;
using MvvmCross.Platform;
using MvvmCross.Platform.Platform;

namespace RENSARIX.Host.Platform
{
    public class HostResourceLoader : IResourceLoader
    {
        public HostResourceLoader(string assetsFolder, string dataFolder)
        {
            AssetsFolder = Path.GetFullPath(assetsFolder);
            DataFolder = Path.GetFullPath(dataFolder);
        }

        public string AssetsFolder { get; private set; }

        public string DataFolder { get; private set; }

        /// <summary>Reads "fileName.fileType" and deserializes it with the registered IMvxJsonConverter.</summary>
        public async Task<TResult> LoadResource<TResult>(string fileName, string fileType)
        {
            var text = await LoadResource(fileName, fileType);
            return Mvx.Resolve<IMvxJsonConverter>().DeserializeObject<TResult>(text);
        }

        /// <summary>The asset's text; a missing asset fails the task (as AssetManager.Open throws on Android).</summary>
        public async Task<string> LoadResource(string fileName, string fileType)
        {
            var path = Path.Combine(AssetsFolder, fileName + "." + fileType);
            using (var reader = new StreamReader(path))
            {
                return reader.ReadToEnd();
            }
        }

        public string GetLocalCache()
        {
            return Path.Combine(DataFolder, "cache.db");
        }
    }
}
