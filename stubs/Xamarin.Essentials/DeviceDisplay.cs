// Stand-in for Xamarin.Essentials.DeviceDisplay: the device's screen; wider than high is landscape.
namespace Xamarin.Essentials
{
    public static class DeviceDisplay
    {
        public static DisplayInfo MainDisplayInfo => new DisplayInfo(StandIn.Device.ScreenWidth, StandIn.Device.ScreenHeight);
    }

    public readonly struct DisplayInfo
    {
        public DisplayInfo(double width, double height)
        {
            Width = width;
            Height = height;
        }

        public double Width { get; }
        public double Height { get; }

        /// <summary>
        /// Computed here from the size; Xamarin.Essentials reads orientation from the platform.
        /// </summary>
        public DisplayOrientation Orientation => Width > Height ? DisplayOrientation.Landscape : DisplayOrientation.Portrait;
    }

    public enum DisplayOrientation
    {
        Unknown = 0,
        Portrait = 1,
        Landscape = 2,
    }
}
