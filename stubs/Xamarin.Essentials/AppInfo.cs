// Stand-in for Xamarin.Essentials.AppInfo: the installed app as the device knows it.
using System;

namespace Xamarin.Essentials
{
    public static class AppInfo
    {
        public static string PackageName => StandIn.Device.PackageName;

        public static string Name => StandIn.Device.AppName;

        public static string VersionString => StandIn.Device.AppVersion;

        public static Version Version => Version.Parse(VersionString);
    }
}
