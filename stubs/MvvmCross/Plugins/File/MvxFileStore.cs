// A small stand-in for MvvmCross written for this project: the file plugin.
// MvxFolderFileStore keeps the files under one folder; the platform (the console host) registers it,
// usually as this loader's platform adaptation.

using System;
using System.IO;
using System.Threading.Tasks;
using MvvmCross.Platform;
using MvvmCross.Platform.Plugins;

namespace MvvmCross.Plugins.File
{
    /// <summary>Whether an operation succeeded, and its result (default when it did not).</summary>
    public class TryResult<T>
    {
        public TryResult(bool success, T result)
        {
            Success = success;
            Result = result;
        }

        public bool Success { get; private set; }

        public T Result { get; private set; }

        public static TryResult<T> Succeed(T result)
        {
            return new TryResult<T>(true, result);
        }

        public static TryResult<T> Fail()
        {
            return new TryResult<T>(false, default(T));
        }
    }

    public interface IMvxFileStore
    {
        bool Exists(string path);

        bool TryReadTextFile(string path, out string contents);

        void WriteFile(string path, string contents);
    }

    public interface IMvxFileStoreAsync
    {
        /// <summary>A failed result (not an exception) when the file does not exist.</summary>
        Task<TryResult<string>> TryReadTextFileAsync(string path);

        Task WriteFileAsync(string path, string contents);
    }

    /// <summary>
    /// Files under a root folder; paths are relative to it. Text is UTF-8. The async methods do
    /// their work before returning and give back a completed (or faulted) task.
    /// </summary>
    public class MvxFolderFileStore : IMvxFileStore, IMvxFileStoreAsync
    {
        private readonly object _gate = new object();
        private readonly string _rootFolder;

        public MvxFolderFileStore(string rootFolder)
        {
            if (string.IsNullOrEmpty(rootFolder))
            {
                throw new ArgumentException("A root folder is needed.", nameof(rootFolder));
            }
            _rootFolder = Path.GetFullPath(rootFolder);
        }

        public string RootFolder
        {
            get { return _rootFolder; }
        }

        public bool Exists(string path)
        {
            lock (_gate)
            {
                return System.IO.File.Exists(FullPath(path));
            }
        }

        public bool TryReadTextFile(string path, out string contents)
        {
            lock (_gate)
            {
                var fullPath = FullPath(path);
                if (!System.IO.File.Exists(fullPath))
                {
                    contents = null;
                    return false;
                }
                contents = System.IO.File.ReadAllText(fullPath);
                return true;
            }
        }

        public void WriteFile(string path, string contents)
        {
            lock (_gate)
            {
                var fullPath = FullPath(path);
                Directory.CreateDirectory(Path.GetDirectoryName(fullPath));
                System.IO.File.WriteAllText(fullPath, contents ?? string.Empty);
            }
        }

        public Task<TryResult<string>> TryReadTextFileAsync(string path)
        {
            try
            {
                string contents;
                var result = TryReadTextFile(path, out contents)
                    ? TryResult<string>.Succeed(contents)
                    : TryResult<string>.Fail();
                return Task.FromResult(result);
            }
            catch (Exception e)
            {
                return Task.FromException<TryResult<string>>(e);
            }
        }

        public Task WriteFileAsync(string path, string contents)
        {
            try
            {
                WriteFile(path, contents);
                return Task.CompletedTask;
            }
            catch (Exception e)
            {
                return Task.FromException(e);
            }
        }

        private string FullPath(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                throw new ArgumentException("A file path is needed.", nameof(path));
            }
            return Path.GetFullPath(Path.Combine(_rootFolder, path));
        }
    }

    /// <summary>Loads the platform adaptation added for this loader, if any.</summary>
    public class PluginLoader : IMvxPluginLoader
    {
        public static readonly PluginLoader Instance = new PluginLoader();

        public void EnsureLoaded()
        {
            Mvx.Resolve<IMvxPluginManager>().EnsurePlatformAdaptionLoaded<PluginLoader>();
        }
    }
}
