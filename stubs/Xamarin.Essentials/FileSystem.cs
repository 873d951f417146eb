// Stand-in for Xamarin.Essentials.FileSystem: the app's cache and files folders inside the device's data folder.
using System.IO;

namespace Xamarin.Essentials
{
    public static class FileSystem
    {
        public static string CacheDirectory => Directory.CreateDirectory(Path.Combine(StandIn.Device.DataFolder, "cache")).FullName;

        public static string AppDataDirectory => Directory.CreateDirectory(Path.Combine(StandIn.Device.DataFolder, "files")).FullName;
    }
}
