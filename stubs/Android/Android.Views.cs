// Stand-in for Android.Views: the activity's window with its decor view, and the accessibility manager of a
// device on which no screen reader runs.
namespace Android.Views
{
    public class Window : Java.Lang.Object
    {
        public View DecorView { get; } = new View();
    }

    public class View : Java.Lang.Object
    {
        /// <summary>
        /// Announcements are spoken by a screen reader; none runs on this device, so nothing is spoken.
        /// </summary>
        public void AnnounceForAccessibility(string text)
        {
        }
    }
}

namespace Android.Views.Accessibility
{
    public class AccessibilityManager : Java.Lang.Object
    {
        /// <summary>
        /// Touch exploration is the screen reader's mode; no screen reader is switched on here.
        /// </summary>
        public bool IsTouchExplorationEnabled => false;
    }
}
