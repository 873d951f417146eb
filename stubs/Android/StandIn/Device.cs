// Stand-in for the phone itself: the folder where it keeps everything the app stores (files, preferences,
// key store, databases) and what it reports about the installed app and its screen.
using System;
using System.IO;

namespace StandIn
{
    public static class Device
    {
        /// <summary>
        /// Everything the device keeps lives under this folder; point it at a new folder for a fresh device.
        /// </summary>
        public static string DataFolder { get; set; } =
            string.IsNullOrEmpty(Environment.GetEnvironmentVariable("SELRANEX_DEVICE_DIR"))
                ? Path.Combine(Path.GetTempPath(), "selranex-device")
                : Environment.GetEnvironmentVariable("SELRANEX_DEVICE_DIR");

        // The installed app as its package declares it.
        public static string PackageName { get; set; } = "nl.example.selranex";
        public static string AppName { get; set; } = "SELRANEX";
        public static string AppVersion { get; set; } = "1.0.0";

        // The screen in pixels.
        public static int ScreenWidth { get; set; } = 1080;
        public static int ScreenHeight { get; set; } = 2400;
    }
}
