/*
 * Reports whether the device supports opening a phone dialer.
 */
namespace SELRANEX.Net.DependencyServices
{
    public interface ISupportChecker
    {
        bool IsPhoneDialerSupported();
    }
}
