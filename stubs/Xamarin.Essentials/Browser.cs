// Stand-in for Xamarin.Essentials.Browser: the phone's browser opens the page (StandIn.Device.OpenUrl: an app link
// goes to the app itself).
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum BrowserLaunchMode
    {
        SystemPreferred,
        External,
    }

    public static class Browser
    {
        public static Task OpenAsync(string uri) => OpenAsync(uri, BrowserLaunchMode.SystemPreferred);

        public static Task OpenAsync(string uri, BrowserLaunchMode launchMode)
        {
            StandIn.Device.OpenUrl(uri);
            return Task.CompletedTask;
        }
    }
}
