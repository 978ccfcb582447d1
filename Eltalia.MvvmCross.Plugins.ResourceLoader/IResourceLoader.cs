using System.Threading.Tasks;

namespace Eltalia.MvvmCross.Plugins.ResourceLoader
{
    /// <summary>
    ///     Loads resources bundled with the app and tells where the local cache lives.
    /// </summary>
    public interface IResourceLoader
    {
        /// <summary>
        ///     Reads the resource "fileName.fileType" and deserializes it from JSON.
        /// </summary>
        Task<TResult> LoadResource<TResult>(string fileName, string fileType);

        /// <summary>
        ///     Reads the resource "fileName.fileType" as text.
        /// </summary>
        Task<string> LoadResource(string fileName, string fileType);

        /// <summary>
        ///     Path of the local cache database file.
        /// </summary>
        string GetLocalCache();
    }
}
