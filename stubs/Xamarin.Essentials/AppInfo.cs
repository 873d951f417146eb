// Stand-in for Xamarin.Essentials.AppInfo: the installed app as the device knows it, and the device's settings
// screen for it.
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

        /// <summary>
        /// Opens the phone's settings for the app, where its permissions are switched.
        /// </summary>
        public static void ShowSettingsUI() => Platform.AppContext.StartActivity(new global::Android.Content.Intent("android.settings.APPLICATION_DETAILS_SETTINGS"));
    }
}
