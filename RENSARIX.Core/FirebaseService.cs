/*
 * An empty class that only has a parameterless constructor.
 */
namespace RENSARIX.Core
{
	public class FirebaseService
	{
		public FirebaseService()
		{
		}
	}
}
