/*
 * Makes a bottom navigation view always show its item labels.
 */
using Android.Views;
using Google.Android.Material.BottomNavigation;
using Xamarin.Forms.Platform.Android;

namespace SELRANEX.Droid.Effects {
    public class NoShiftEffect : PlatformEffect {
        protected override void OnAttached() {
            // Expects the container's first child to be a ViewGroup whose second child is the
            // BottomNavigationView. Any other layout leaves the labels unchanged.
            var mainView = Container.GetChildAt(0) as ViewGroup;
            if (mainView == null)
                return;
            var bottomNavigationView = mainView.GetChildAt(1) as BottomNavigationView;
            if (bottomNavigationView == null)
                return;
            bottomNavigationView.LabelVisibilityMode = LabelVisibilityMode.LabelVisibilityLabeled;
        }

        protected override void OnDetached() {
        }
    }
}
