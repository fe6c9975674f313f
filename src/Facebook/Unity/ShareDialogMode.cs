/*
 * Modes a share dialog can take: AUTOMATIC, NATIVE, WEB or FEED.
 */
namespace Facebook.Unity
{
    public enum ShareDialogMode
    {
        AUTOMATIC,
        NATIVE,
        WEB,
        FEED
    }
}
