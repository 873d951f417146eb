// Stand-in for Xamarin.Essentials.PhoneDialer on Android: the phone's dialer opens with the number (a dial intent),
// and comes to the front.
using System;
using Android.Content;

namespace Xamarin.Essentials
{
    public static class PhoneDialer
    {
        public static void Open(string number)
        {
            if (string.IsNullOrWhiteSpace(number))
            {
                throw new ArgumentNullException(nameof(number));
            }
            var dialIntent = new Intent(Intent.ActionDial, global::Android.Net.Uri.Parse("tel:" + number)).AddFlags(ActivityFlags.NewTask);
            if (dialIntent.ResolveActivity(Platform.AppContext.PackageManager) == null)
            {
                throw new FeatureNotSupportedException();
            }
            Platform.AppContext.StartActivity(dialIntent);
        }
    }
}
