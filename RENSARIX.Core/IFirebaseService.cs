/*
 * Declares subscribing to and unsubscribing from push topics named by a string key.
 */
namespace RENSARIX.Core
{
	public interface IFirebaseService
	{
		void SubscribeToTopic(string topicKey);
		void UnSubscribeFromTopic(string topicKey);		
	}
}
