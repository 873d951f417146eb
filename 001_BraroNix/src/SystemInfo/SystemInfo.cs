using System;
using Android.App;
using Android.Content;
using Android.Views.Accessibility;
using Xamarin.Essentials;

namespace BraroNix.SystemInfo
{
    public enum Platform
    {
        Android,
        iOS
    }

    /// <summary>
    /// What the library reports about the device and the app.
    /// </summary>
    public static class SystemInfo
    {
        /// <summary>
        /// Set by BraroNix.Initialize.
        /// </summary>
        public static Activity CurrentActivity { get; internal set; }

        public static string AppName => AppInfo.Name;

        public static string AppVersionString => AppInfo.VersionString;

        public static Version AppVersion => AppInfo.Version;

        public static string OsVersionString => DeviceInfo.VersionString;

        public static Version OsVersion => DeviceInfo.Version;

        public static string Model => DeviceInfo.Model;

        public static Platform Platform => DeviceInfo.Platform == DevicePlatform.iOS ? Platform.iOS : Platform.Android;

        public static (int, int) ScreenWidthHeight => ((int)DeviceDisplay.MainDisplayInfo.Width, (int)DeviceDisplay.MainDisplayInfo.Height);

        /// <summary>
        /// For example "SELRANEX/1.0.0 (Android 13; Stand-in phone)".
        /// </summary>
        public static string UserAgent => $"{AppName}/{AppVersionString} ({Platform} {OsVersionString}; {Model})";

        /// <summary>
        /// True while a screen reader (touch exploration) is on.
        /// </summary>
        public static bool IsVoiceOver => ((AccessibilityManager)Application.Context.GetSystemService(Context.AccessibilityService)).IsTouchExplorationEnabled;
    }
}
