// Stands in for what Android hands the app at launch: the server address baked into the build, the
// app's private files folder (--data), the APK's Assets folder (--assets) and the launcher intent's
// "quizId" extra (--quiz).

using System;
using System.Collections.Generic;
using System.IO;

namespace RENSARIX.Host
{
    /// <summary>Command-line options of the host.</summary>
    public class HostOptions
    {
        public const string Usage =
            "usage: RENSARIX.Host [--server URL] [--data DIR] [--assets DIR] [--quiz ID]";

        /// <summary>Server address without the /v1 suffix: the stand-in server on this machine unless --server names another.</summary>
        public string Server { get; set; } = "http://127.0.0.1:5080";

        /// <summary>The app's files folder: cache.db and the file plugin's files. Default ./run-data.</summary>
        public string DataFolder { get; set; } = "run-data";

        /// <summary>Folder of the bundled assets; null looks for RENSARIX.Droid/Assets in the repository.</summary>
        public string AssetsFolder { get; set; }

        /// <summary>The "quizId" extra of a launch from a quiz notification; null for a normal launch.</summary>
        public string QuizId { get; set; }

        /// <summary>Parses the arguments; throws ArgumentException on an unknown option or a missing value.</summary>
        public static HostOptions Parse(IList<string> args)
        {
            var options = new HostOptions();
            for (var i = 0; i < args.Count; i++)
            {
                var name = args[i];
                if (name == "-h" || name == "--help")
                {
                    throw new ArgumentException(Usage);
                }
                if (name != "--server" && name != "--data" && name != "--assets" && name != "--quiz")
                {
                    throw new ArgumentException("unknown option " + name);
                }
                if (i + 1 >= args.Count)
                {
                    throw new ArgumentException("missing value for " + name);
                }
                var value = args[++i];
                switch (name)
                {
                    case "--server": options.Server = value.TrimEnd('/'); break;
                    case "--data": options.DataFolder = value; break;
                    case "--assets": options.AssetsFolder = value; break;
                    case "--quiz": options.QuizId = value; break;
                    default: throw new ArgumentException("unknown option " + name);
                }
            }
            return options;
        }

        /// <summary>The assets folder to use: the option, else RENSARIX.Droid/Assets under the repository root.</summary>
        public string ResolveAssetsFolder()
        {
            if (!string.IsNullOrEmpty(AssetsFolder))
            {
                return Path.GetFullPath(AssetsFolder);
            }
            var root = FindRepositoryRoot();
            return root == null
                ? Path.GetFullPath(Path.Combine("RENSARIX.Droid", "Assets"))
                : Path.Combine(root, "RENSARIX.Droid", "Assets");
        }

        /// <summary>The nearest folder holding RENSARIX.sln, walking up from the program's folder (then the current folder).</summary>
        public static string FindRepositoryRoot()
        {
            foreach (var start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
            {
                var folder = new DirectoryInfo(start);
                while (folder != null)
                {
                    if (File.Exists(Path.Combine(folder.FullName, "RENSARIX.sln")))
                    {
                        return folder.FullName;
                    }
                    folder = folder.Parent;
                }
            }
            return null;
        }
    }
}
