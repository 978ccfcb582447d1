/*
 * References the Akavache SQLite3 blob cache type so the linker keeps it; running this initializer
 * always throws.
 */
using System;

namespace RENSARIX.Repository
{
    [Preserve]
    public static class LinkerPreserve
    {
        static LinkerPreserve()
        {
            throw new Exception(typeof(Akavache.Sqlite3.SQLitePersistentBlobCache).FullName);
        }
    }

	//https://blog.xamarin.com/glancing-into-the-future-with-akavache/
	public class PreserveAttribute : Attribute
    {

    }
}
