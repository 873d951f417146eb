/*
 * Announces text through the current activity's window decor view, doing nothing when either is
 * null.
 */
namespace BraroNix.Accessibilty
{
    public static partial class Accessibility
    {
        private static void TriggerNativeVoiceOver(string text)
        {
            SystemInfo.SystemInfo.CurrentActivity.Window?.DecorView?.AnnounceForAccessibility(text);
        }
    }
}
