/*
 * Wraps one State value, the same shape as RequestActivationCodeResponse but internal.
 */
namespace BraroNix.DeviceBinding
{
    internal class UserRegistrationResponse
    {
        public State State { get; set; }
    }
}
