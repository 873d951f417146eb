// Stand-in for Xamarin.Essentials.Browser: the device's browser shows the page it is asked to open (the page's
// address is written to the device's output).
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
        public static Task OpenAsync(string uri, BrowserLaunchMode launchMode)
        {
            Console.WriteLine($"[browser] {uri}");
            return Task.CompletedTask;
        }
    }
}
