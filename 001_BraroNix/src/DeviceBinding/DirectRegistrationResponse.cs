/*
 * Pairs a State with an AccessCode string, and nothing here sets either one.
 */
namespace BraroNix.DeviceBinding
{
    internal class DirectRegistrationResponse
    {
        public State State { get; set; }
        public string AccessCode { get; set; }
    }
}
