// Stand-in for Xamarin.Essentials.DeviceInfo, DevicePlatform and DeviceType: what the Android device reports about itself.
using System;

namespace Xamarin.Essentials
{
    public static class DeviceInfo
    {
        public static string Model => global::Android.OS.Build.Model;

        public static string VersionString => global::Android.OS.Build.VERSION.Release;

        /// <summary>
        /// A bare major release such as "13" reads as 13.0.
        /// </summary>
        public static Version Version => Version.TryParse(VersionString, out var version) ? version : new Version(int.Parse(VersionString), 0);

        public static DevicePlatform Platform => DevicePlatform.Android;

        /// <summary>
        /// This device is not a physical phone.
        /// </summary>
        public static DeviceType DeviceType => DeviceType.Virtual;
    }

    public enum DeviceType
    {
        Unknown = 0,
        Physical = 1,
        Virtual = 2,
    }

    /// <summary>
    /// Only Android and iOS exist here, whereas Xamarin.Essentials also defines UWP, macOS, tvOS,
    /// watchOS, Tizen, Unknown and a Create method.
    /// </summary>
    public readonly struct DevicePlatform : IEquatable<DevicePlatform>
    {
        readonly string _name;

        DevicePlatform(string name)
        {
            _name = name;
        }

        public static DevicePlatform Android { get; } = new DevicePlatform("Android");
        public static DevicePlatform iOS { get; } = new DevicePlatform("iOS");

        public bool Equals(DevicePlatform other) => _name == other._name;
        public override bool Equals(object obj) => obj is DevicePlatform other && Equals(other);
        public override int GetHashCode() => _name?.GetHashCode() ?? 0;
        public override string ToString() => _name ?? string.Empty;
        public static bool operator ==(DevicePlatform left, DevicePlatform right) => left.Equals(right);
        public static bool operator !=(DevicePlatform left, DevicePlatform right) => !left.Equals(right);
    }
}
