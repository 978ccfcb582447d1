using System;
using Akavache.Sqlite3;

namespace RENSARIX.Core
{
	[Preserve]
	public static class LinkerPreserve
	{
		static LinkerPreserve()
		{
			// Force inclusion of persistent cache serialization logic
			throw new Exception(typeof(SQLitePersistentBlobCache).FullName);
		}
	}

	public class PreserveAttribute : Attribute
	{
	}
}
