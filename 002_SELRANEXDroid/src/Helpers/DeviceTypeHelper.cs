/*
 * Classifies the device as a phone or tablet from the screen diagonal in inches.
 */
using System;
using Android.App;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace SELRANEX.Droid.Helpers {
    public static class DeviceTypeHelper {
        public static DeviceType GetDeviceType() {
            DisplayMetrics metrics = Application.Context.Resources.DisplayMetrics;
            // Inches are derived from density × 160, not the physical xdpi or ydpi. For example,
            // density 2.625 gives 420 dpi, and 1080×2340 px gives about 2.57 by 5.57 inches.
            double dotsPerInch = metrics.Density * 160f;
            double xInchesSquared = Math.Pow(metrics.WidthPixels / dotsPerInch, 2d);
            double yInchesSquared = Math.Pow(metrics.HeightPixels / dotsPerInch, 2d);
            double diagonalInches = Math.Sqrt(xInchesSquared + yInchesSquared);
            // Continuing the example, the diagonal is about 6.14 inches, which is below 6.5, so
            // the device counts as a phone. Anything at 6.5 or above counts as a tablet.
            if (diagonalInches < 6.5) {
                return DeviceType.Phone;
            }

            return DeviceType.Tablet;
        }
    }
}
