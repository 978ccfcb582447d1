/*
 * Messenger message with no payload: receivers act on its type, and the constructor argument
 * becomes its sender.
 */
using MvvmCross.Plugins.Messenger;

namespace RENSARIX.Core
{
	public class RedrawUserScoreMessage : MvxMessage
	{
		public RedrawUserScoreMessage(object o)
			: base(o)
		{
		}
	}
}
