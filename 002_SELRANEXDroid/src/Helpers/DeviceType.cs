/*
 * Distinguishes the two device form factors, phone and tablet.
 */
namespace SELRANEX.Droid.Helpers
{
    public enum DeviceType
    {
        Phone,
        Tablet
    }
}
