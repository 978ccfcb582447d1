/*
 * Messenger message signalling a case log save, carrying only its sender.
 */
using MvvmCross.Plugins.Messenger;
using RENSARIX.Common.Models;

namespace RENSARIX.Core
{
	public class CaseLogSavedMessage : MvxMessage
	{
		public CaseLogSavedMessage(object sender) : base(sender)
		{
		}
	}
}
