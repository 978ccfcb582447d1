/*
 * Contract for receivers of a push event, given as title and body text.
 */
using Android.Content;

namespace RENSARIX.Droid
{
    public interface IPushEventHandler
    {
        void OnPush(string title, string body);
    }
}
