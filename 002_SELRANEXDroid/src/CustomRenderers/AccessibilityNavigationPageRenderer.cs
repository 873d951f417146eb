/*
 * Makes the action buttons in a navigation page's toolbar announce themselves as buttons to
 * accessibility services. After each layout pass the renderer looks for its first Toolbar child.
 * It then walks that toolbar's ActionMenuView and gives every ActionMenuItemView a delegate that
 * reports the Android Button class.
 */
using Android.Content;
using AndroidX.AppCompat.View.Menu;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.View;
using AndroidX.Core.View.Accessibility;
using Xamarin.Forms.Platform.Android.AppCompat;
using SupportToolbar = Google.Android.Material.AppBar.MaterialToolbar;
using View = Android.Views.View;
using ViewGroup = Android.Views.ViewGroup;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace SELRANEX.Droid.CustomRenderers {
    public class AccessibilityNavigationPageRenderer : NavigationPageRenderer {
        private volatile Toolbar toolbar;

        public AccessibilityNavigationPageRenderer(Context context) : base(context) {
        }

        /// <summary>
        /// Base layout runs first so the toolbar and its menu item views exist before they are
        /// searched.
        /// </summary>
        protected override void OnLayout(bool changed, int l, int t, int r, int b) {
            base.OnLayout(changed, l, t, r, b);
            // The toolbar field is set before its menu is scanned, so the scan runs only once.
            // Menu items that appear in later layouts keep their default accessibility class.
            if (toolbar == null) {
                for (int i = 0; i < ChildCount; i++) {
                    if (GetChildAt(i) is Toolbar toolBar) {
                        toolbar = toolBar;
                        for (int j = 0; j < toolbar.ChildCount; j++) {
                            if ((toolbar.GetChildAt(j) is ActionMenuView actionMenuView)) {
                                for (int k = 0; k < actionMenuView.ChildCount; k++) {
                                    if (actionMenuView.GetChildAt(k) is ActionMenuItemView actionMenuItemView) {
                                        ViewCompat.SetAccessibilityDelegate(actionMenuItemView, new AccessibilityButtonDelegate());
                                    }
                                }
                            }
                        }
                        // Only the first Toolbar child is handled; any further toolbars are
                        // ignored.
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Keeps every other node property from the base delegate and overrides only the class name,
    /// which accessibility services use to choose the spoken role.
    /// </summary>
    public class AccessibilityButtonDelegate : AccessibilityDelegateCompat {
        public override void OnInitializeAccessibilityNodeInfo(View host, AccessibilityNodeInfoCompat info) {
            base.OnInitializeAccessibilityNodeInfo(host, info);
            info.ClassName = ($"android.widget.Button");
        }
    }
}
