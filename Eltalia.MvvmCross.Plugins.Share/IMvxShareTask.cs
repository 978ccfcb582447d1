namespace Eltalia.MvvmCross.Plugins.Share
{
    /// <summary>
    ///     Shares text through the platform's share sheet.
    /// </summary>
    public interface IMvxShareTask
    {
        void ShareShort(string message);

        void ShareLink(string title, string message, string link);
    }
}
