/*
 * Applies accessibility traits from the shared Accessibility attached property to the native view.
 * Headers become headings. Buttons and links become focusable and clickable, and a native click
 * runs the element's tap gesture command. This lets accessibility services activate them.
 * Detaching removes that click handler from whichever view it was attached to.
 */
using System;
using System.Linq;
using Android.OS;
using Android.Views;
using AndroidX.Core.Content;
using AndroidX.Core.View;
using SELRANEX.Net.View.Effects;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using View = Android.Views.View;

[assembly: ExportEffect(typeof(SELRANEX.Droid.Effects.AccessibilityTraitEffect), "AccessibilityTraitEffect")]

namespace SELRANEX.Droid.Effects {
    public class AccessibilityTraitEffect : PlatformEffect {
        /// <summary>
        /// Prefers the native control and falls back to the container for elements that have no
        /// control.
        /// </summary>
        protected override void OnAttached() {
            if (Control != null) {
                AddAccessibilityTraits(Control);
            } else if (Container != null) {
                AddAccessibilityTraits(Container);
            }
        }

        /// <summary>
        /// Mirrors the Control-then-Container choice made in OnAttached. If the native view is
        /// already disposed, the exception is ignored.
        /// </summary>
        protected override void OnDetached() {
            try {
                if (Control != null) {
                    Control.Click -= TapGestureFix;
                } else if (Container != null) {
                    Container.Click -= TapGestureFix;
                }
            } catch (ObjectDisposedException) { }
        }

        private void AddAccessibilityTraits(View control) {
            switch (Net.View.Effects.Accessibility.GetAccessibilityTraits(Element)) {
                case Net.View.Effects.Accessibility.AccessibilityTrait.Header:
                    ViewCompat.SetAccessibilityHeading(control, true);
                    // The direct AccessibilityHeading property exists only from Android P (API
                    // 28), so it is set only there in addition to the compat call.
                    if (Build.VERSION.SdkInt >= BuildVersionCodes.P) {
                        control.AccessibilityHeading = true;
                    }

                    break;
                // Elements whose parent is a Syncfusion ListViewItem get no trait changes. Other
                // button views are announced as Button through ButtonA11yDelegate.
                case Net.View.Effects.Accessibility.AccessibilityTrait.Button when !(Element.Parent is ListViewItem):
                    control.SetAccessibilityDelegate(new ButtonA11yDelegate());
                    control.Clickable = true;
                    control.ImportantForAccessibility = ImportantForAccessibility.Yes;
                    control.Focusable = true;
                    control.Click += TapGestureFix;
                    break;
                case Net.View.Effects.Accessibility.AccessibilityTrait.Link:
                    // Links get the same clickable and focus settings as buttons but keep their
                    // default announced class.
                    if(!(Element.Parent is ListViewItem)) { 
                        control.Clickable = true;
                        control.ImportantForAccessibility = ImportantForAccessibility.Yes;
                        control.Focusable = true;
                        control.Click += TapGestureFix;
                    }
                    break;
            }
        }

        /// <summary>
        /// Runs the command of the first TapGestureRecognizer on the element, or else on its
        /// parent, passing the recognizer's CommandParameter. If no recognizer or command is found,
        /// nothing happens.
        /// </summary>
        private void TapGestureFix(object sender, EventArgs args) {
            var element = Element as Xamarin.Forms.View;
            var tapGesture = element?.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() ??
                             (element?.Parent as Xamarin.Forms.View)?.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault(); 
            tapGesture?.Command?.Execute(tapGesture.CommandParameter);
        }
    }

    /// <summary>
    /// Announces the host view with the Android Button class, using the platform delegate rather
    /// than the compat one used by the toolbar renderer.
    /// </summary>
    public class ButtonA11yDelegate : Android.Views.View.AccessibilityDelegate {
        public override void OnInitializeAccessibilityNodeInfo(View host, Android.Views.Accessibility.AccessibilityNodeInfo info) {
            base.OnInitializeAccessibilityNodeInfo(host, info);
            info.ClassName = ($"android.widget.Button");
        }
    }
}
