/*
 * Reports whether the device has an app that can handle a dial intent.
 */
using Android.App;
using Android.Content;
using Android.Net;

namespace SELRANEX.Droid.DependencyServices {
    public class SupportChecker : SELRANEX.Net.DependencyServices.ISupportChecker {
        public bool IsPhoneDialerSupported() {
            // The intent is only resolved and never started. A null package manager or no matching
            // activity returns false.
            var testPhoneIntent = new Intent(Intent.ActionDial, Uri.Parse("tel:00000000000"));
            var pm = Application.Context.PackageManager;
            return pm != null && testPhoneIntent.ResolveActivity(pm) != null;
        }
    }
}
