// Stand-in for Xamarin.Essentials.Launcher: the device hands the address to the app that opens it, here the
// device's browser, which writes the address to the device's output.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Launcher
    {
        public static Task OpenAsync(string uri) => OpenAsync(new Uri(uri));

        public static Task OpenAsync(Uri uri)
        {
            Console.WriteLine($"[launcher] {uri}");
            return Task.CompletedTask;
        }
    }
}
