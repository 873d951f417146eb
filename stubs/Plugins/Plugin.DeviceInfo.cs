// Stand-in for the Plugin.DeviceInfo package (not served here): CrossDeviceInfo.Current.Platform. The device here
// is an Android phone, so this is the plugin's Android side: it reports Android.
using Plugin.DeviceInfo.Abstractions;

namespace Plugin.DeviceInfo.Abstractions
{
    public enum Platform
    {
        Android
    }

    public interface IDeviceInfo
    {
        Platform Platform { get; }
    }
}

namespace Plugin.DeviceInfo
{
    public static class CrossDeviceInfo
    {
        public static IDeviceInfo Current { get; } = new DeviceInfoImplementation();

        private class DeviceInfoImplementation : IDeviceInfo
        {
            public Platform Platform => Platform.Android;
        }
    }
}
