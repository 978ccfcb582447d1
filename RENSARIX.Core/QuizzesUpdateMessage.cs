/*
 * Messenger message with no payload: HomeViewModel publishes it after storing quizzes, and its
 * table reloads on it.
 */
using MvvmCross.Plugins.Messenger;

namespace RENSARIX.Core
{
	public class QuizzesUpdateMessage : MvxMessage
	{
		public QuizzesUpdateMessage(object o)
			: base(o)
		{
		}
	}
}
