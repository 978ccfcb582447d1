/*
 * Holds the single Akavache blob cache that repositories share.
 */
using Akavache;

namespace RENSARIX.Repository
{
	public class CacheConfig
	{
		public static IBlobCache NormalCache { get; set; }
	}
}
