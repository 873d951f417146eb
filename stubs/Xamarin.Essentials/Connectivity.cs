// Stand-in for Xamarin.Essentials.Connectivity on the device: it is online.
namespace Xamarin.Essentials
{
    public enum NetworkAccess
    {
        Unknown = 0,
        Internet = 4,
    }

    public static class Connectivity
    {
        public static NetworkAccess NetworkAccess => NetworkAccess.Internet;
    }
}
