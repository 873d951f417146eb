// Stand-in for Xamarin.Essentials.DeviceDisplay: the device's screen.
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
    }
}
