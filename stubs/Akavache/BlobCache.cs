// A small stand-in for Akavache written for this project: it stores objects as JSON in SQLite.
// Only the members that RENSARIX's portable code calls are provided.

namespace Akavache
{
    /// <summary>Global settings. The app sets the name and calls EnsureInitialized before creating its cache.</summary>
    public static class BlobCache
    {
        /// <summary>Application name; kept for callers, not used by this stand-in.</summary>
        public static string ApplicationName { get; set; }

        /// <summary>Nothing to initialise in this stand-in; present so the call compiles.</summary>
        public static void EnsureInitialized()
        {
        }
    }
}
