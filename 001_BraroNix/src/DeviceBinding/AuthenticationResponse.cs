/*
 * Carries a JsonWebToken string, a State and a Message string, none of them validated.
 */
namespace BraroNix.DeviceBinding
{
    internal class AuthenticationResponse
    {
        public string JsonWebToken { get; set; }
        public State State { get; set; }
        public string Message { get; set; }
    }
}
