/*
 * Connects Xamarin.Forms accessibility requests to Android's AccessibilityManager and to native
 * views. Speak, NotifyForNewPage and ChangeA11YFocus do nothing unless touch exploration is on.
 * ChangeA11YFocus goes down through nested layouts to the first child still in the accessible
 * tree. It resolves that child's native view through its renderer and sends a ViewFocused event
 * with that view as the source.
 */
using System.Linq;
using Android.Views.Accessibility;
using SELRANEX.Net.DependencyServices;
using Plugin.CurrentActivity;
using Xamarin.Essentials;
using Xamarin.Forms;
using FormsPlatform = Xamarin.Forms.Platform.Android.Platform;
using View = Android.Views.View;

namespace SELRANEX.Droid.DependencyServices
{
    public class A11yService : IA11yService
    {
        /// <summary>
        /// Fetched once, when the service is constructed, from whichever activity is current at
        /// that moment.
        /// </summary>
        private readonly AccessibilityManager _accessibilityManager =
            (AccessibilityManager) Platform.CurrentActivity.GetSystemService("accessibility");

        public bool IsInVoiceOverMode()
        {
            return _accessibilityManager.IsTouchExplorationEnabled;
        }

        public void Speak(string text)
        {
            if (IsInVoiceOverMode() && !string.IsNullOrEmpty(text))
            {
                // If there is no window or decor view, the announcement is skipped without error.
                Platform.CurrentActivity.Window?.DecorView?.AnnounceForAccessibility(text);
            }
        }

        public void NotifyForNewPage()
        {
            if (!IsInVoiceOverMode())
                return;

            var accessibilityEvent = new AccessibilityEvent {EventType = EventTypes.WindowsChanged};
            _accessibilityManager.SendAccessibilityEvent(accessibilityEvent);
        }

        public void ChangeA11YFocus(Xamarin.Forms.View xfView)
        {
            if (!IsInVoiceOverMode() || xfView == null)
                return;

            // A layout is searched for a focusable descendant, while any other view is focused
            // itself.
            var container = xfView as Layout<Xamarin.Forms.View>;
            if (container != null)
            {
                SetFocusOnFirstChild(container);
            }
            else
            {
                // The native view comes from the existing renderer when there is one. Otherwise a
                // renderer is created with the application context, so the returned view may not
                // be attached to any window.
                var firstNativeChild = FormsPlatform.GetRenderer(xfView)?.View ?? FormsPlatform.CreateRendererWithContext(xfView, Platform.CurrentActivity.ApplicationContext).View;
                SetFocusOnFoundChild(firstNativeChild);
            }
        }

        private void SetFocusOnFirstChild(Layout<Xamarin.Forms.View> container)
        {
            if (container == null)
                return;

            // This returns both when Children is null and when it is empty.
            if (!(container.Children?.Count > 0))
                return;

            // A child counts unless IsInAccessibleTree is explicitly false, since an unset value
            // is treated as true. For example, with children [label set to false, button unset],
            // the button is chosen.
            var first = container.Children
                .FirstOrDefault(v => AutomationProperties.GetIsInAccessibleTree(v) ?? true);

            // The search recurses into the nested layout and does not backtrack. If that layout
            // has no accessible child, nothing gets focused.
            if (first is Layout<Xamarin.Forms.View> child)
            {
                SetFocusOnFirstChild(child);
            }
            else if (first != null)
            {
                var firstNativeChild = FormsPlatform.GetRenderer(first)?.View ?? FormsPlatform.CreateRendererWithContext(first, Platform.CurrentActivity.ApplicationContext).View;
                SetFocusOnFoundChild(firstNativeChild);
            }
        }

        private void SetFocusOnFoundChild(View firstNativeChild)
        {
            if (firstNativeChild == null)
                return;

            // Forcing Yes makes the view reportable to accessibility services even if it was set
            // to auto or no.
            firstNativeChild.ImportantForAccessibility = Android.Views.ImportantForAccessibility.Yes;

            var accessibilityEvent = new AccessibilityEvent();
            accessibilityEvent.EventType = EventTypes.ViewFocused;
            // The time is given in seconds since the Unix epoch.
            accessibilityEvent.EventTime = System.DateTimeOffset.Now.ToUnixTimeSeconds();
            accessibilityEvent.SetSource(firstNativeChild);
            accessibilityEvent.FullScreen = false;

            _accessibilityManager.SendAccessibilityEvent(accessibilityEvent);
        }

        public void SetFocus(object obj)
        {
            // A non-View object throws InvalidCastException here. A null passes the cast and is
            // then ignored by ChangeA11YFocus.
            ChangeA11YFocus((Xamarin.Forms.View)obj);
        }

        public bool IsFocussed(Xamarin.Forms.View xfView)
        {
            // Unlike the other methods, this one has no null check and no touch-exploration check.
            var firstNativeChild = FormsPlatform.GetRenderer(xfView)?.View ?? FormsPlatform.CreateRendererWithContext(xfView, Platform.CurrentActivity.ApplicationContext).View;
            return firstNativeChild.IsAccessibilityFocused;
        }
    }
}
