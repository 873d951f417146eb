// Stand-in for Xamarin.Essentials.Launcher: the phone hands the address to the app that opens it (the app itself
// for an app link, else the phone's browser or dialer, which comes to the front).
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Launcher
    {
        public static Task OpenAsync(string uri) => OpenAsync(new Uri(uri));

        public static Task OpenAsync(Uri uri)
        {
            if (!StandIn.Device.OpenUrl(uri.AbsoluteUri))
            {
                throw new FeatureNotSupportedException($"No app on the phone opens {uri}");
            }
            return Task.CompletedTask;
        }
    }
}
