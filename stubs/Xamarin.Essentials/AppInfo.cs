// Stand-in for Xamarin.Essentials.AppInfo: the installed app as the device knows it, and the device's settings
// screen for it (written to the device's output).
using System;

namespace Xamarin.Essentials
{
    public static class AppInfo
    {
        public static string PackageName => StandIn.Device.PackageName;

        public static string Name => StandIn.Device.AppName;

        public static string VersionString => StandIn.Device.AppVersion;

        public static Version Version => Version.Parse(VersionString);

        /// <summary>
        /// The build number: the third part of the app's version.
        /// </summary>
        public static string BuildString => Version.Build.ToString();

        public static void ShowSettingsUI() => Console.WriteLine($"[settings] app info of {PackageName}");
    }
}
