/*
 * Builds plain-text Android send intents, either bare text or subject plus text and link, and
 * starts them through the inherited StartActivity.
 */
using Android.Content;
using MvvmCross.Platform.Droid.Platform;

namespace Eltalia.MvvmCross.Plugins.Share
{
	public class MvxShareTask : MvxAndroidTask, IMvxShareTask
	{
		public void ShareShort(string message)
		{
			var sendIntent = new Intent();
			sendIntent.SetAction(Intent.ActionSend);
			sendIntent.PutExtra(Intent.ExtraText, message ?? string.Empty);
			sendIntent.SetType("text/plain");
			StartActivity(sendIntent);
		}

		public void ShareLink(string title, string message, string link)
		{
			var sendIntent = new Intent();
			sendIntent.SetAction(Intent.ActionSend);
			sendIntent.PutExtra(Intent.ExtraSubject, title ?? string.Empty);
			// C# concatenation treats null as empty, so a null message yields " link" with a
			// leading space.
			sendIntent.PutExtra(Intent.ExtraText, message + " " + link);
			sendIntent.SetType("text/plain");
			StartActivity(sendIntent);
		}
	}
}
