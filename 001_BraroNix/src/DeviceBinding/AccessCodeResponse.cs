/*
 * Pairs an AccessCode string with a State value, with no logic or validation.
 */
namespace BraroNix.DeviceBinding
{
    internal class AccessCodeResponse
    {
        public string AccessCode { get; set; }
        public State State { get; set; }
    }
}
