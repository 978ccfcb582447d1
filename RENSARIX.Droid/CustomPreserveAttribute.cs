using System;
using Akavache.Sqlite3;
using Android.Graphics;
using Android.OS;
using Android.Runtime;

namespace RENSARIX.Droid
{
    public class PreserveAttribute : global::System.Attribute
    {
    }


    /// <summary>
    /// This class is never actually executed; it references types so that the
    /// linker keeps them in the application.
    /// </summary>
    [Preserve]
    public static class LinkerPreserve
    {
        static LinkerPreserve()
        {
            throw new Exception(typeof(SQLitePersistentBlobCache).FullName);

        }
    }
}
