/*
 * Reports whether a file named cache.db exists in the app's private files directory.
 */
using System.IO;
using Android.App;

namespace RENSARIX.Droid
{
    public class DataMigration
    {
        public DataMigration()
        {

        }

        public bool CheckIfOldDataExists()
        {
            return File.Exists(Path.Combine( Application.Context.FilesDir.AbsolutePath, "cache.db"));
        }
    }
}
