/*
 * Reports whether the app runs on iOS or Android according to Xamarin.Essentials; any other
 * platform gives false.
 */
using Xamarin.Essentials;

namespace SELRANEX.Net.Helpers
{
    public static class PlatformHelper
    {
        public static bool IsMobilePlatform() => 
            DeviceInfo.Platform == DevicePlatform.iOS || DeviceInfo.Platform == DevicePlatform.Android;
    }
}
