// Stand-in for the AndroidX (AppCompat, Core, SplashScreen) and Material bindings the Android head uses: the
// AppCompat activity, the splash screen, accessibility helpers, the toolbar and bottom navigation views (plain
// view groups that keep what is set on them).
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Views;

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : Activity
    {
    }
}

namespace AndroidX.Core.SplashScreen
{
    public sealed class SplashScreen : Java.Lang.Object
    {
        SplashScreen()
        {
        }

        /// <summary>
        /// The splash theme gives way to the app's theme when the activity's content is drawn; nothing is drawn
        /// here, so there is nothing to keep on screen.
        /// </summary>
        public static SplashScreen InstallSplashScreen(Activity activity) => new SplashScreen();
    }
}

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        public static Permission CheckSelfPermission(Context context, string permission) => context.CheckSelfPermission(permission);
    }
}

namespace AndroidX.Core.App
{
    public static class ActivityCompat
    {
        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode) =>
            activity.RequestPermissions(permissions, requestCode);
    }
}

namespace AndroidX.Core.View
{
    using AndroidX.Core.View.Accessibility;

    public class AccessibilityDelegateCompat : Java.Lang.Object
    {
        /// <summary>
        /// This is empty here, while the AndroidX base method has the host view fill the node
        /// (text, description, state), so a base call adds nothing in this stub.
        /// </summary>
        public virtual void OnInitializeAccessibilityNodeInfo(Android.Views.View host, AccessibilityNodeInfoCompat info)
        {
        }

        internal sealed class Bridge : Android.Views.View.AccessibilityDelegate
        {
            readonly AccessibilityDelegateCompat _compat;

            internal Bridge(AccessibilityDelegateCompat compat)
            {
                _compat = compat;
            }

            public override void OnInitializeAccessibilityNodeInfo(Android.Views.View host, Android.Views.Accessibility.AccessibilityNodeInfo info)
            {
                // Only the class name goes to a fresh compat node and back; AndroidX wraps the
                // platform node itself, so any change reaches it.
                var compat = new AccessibilityNodeInfoCompat { ClassName = info.ClassName };
                _compat.OnInitializeAccessibilityNodeInfo(host, compat);
                info.ClassName = compat.ClassName;
            }
        }
    }

    public static class ViewCompat
    {
        public static void SetAccessibilityDelegate(Android.Views.View v, AccessibilityDelegateCompat accessibilityDelegate) =>
            v.SetAccessibilityDelegate(accessibilityDelegate == null ? null : new AccessibilityDelegateCompat.Bridge(accessibilityDelegate));

        public static void SetAccessibilityHeading(Android.Views.View view, bool isHeading) => view.AccessibilityHeading = isHeading;
    }
}

namespace AndroidX.Core.View.Accessibility
{
    public class AccessibilityNodeInfoCompat : Java.Lang.Object
    {
        public string ClassName { get; set; }
    }
}

namespace AndroidX.AppCompat.Widget
{
    public class Toolbar : ViewGroup
    {
        public Toolbar(Context context) : base(context)
        {
        }

        public string Title { get; set; }
    }

    public class ActionMenuView : ViewGroup
    {
        public ActionMenuView(Context context) : base(context)
        {
        }
    }
}

namespace AndroidX.AppCompat.View.Menu
{
    public class ActionMenuItemView : Android.Widget.TextView
    {
        public ActionMenuItemView(Context context) : base(context)
        {
        }
    }
}

namespace Google.Android.Material.AppBar
{
    public class MaterialToolbar : AndroidX.AppCompat.Widget.Toolbar
    {
        public MaterialToolbar(Context context) : base(context)
        {
        }
    }
}

namespace Google.Android.Material.BottomNavigation
{
    public static class LabelVisibilityMode
    {
        public const int LabelVisibilityAuto = -1;
        public const int LabelVisibilitySelected = 0;
        public const int LabelVisibilityLabeled = 1;
        public const int LabelVisibilityUnlabeled = 2;
    }

    public class BottomNavigationView : ViewGroup
    {
        public BottomNavigationView(Context context) : base(context)
        {
        }

        public int LabelVisibilityMode { get; set; } = BottomNavigation.LabelVisibilityMode.LabelVisibilityAuto;
    }
}
