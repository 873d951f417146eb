/*
 * Carries a State, a RequiresConfirmation flag that is false by default, and an ErrorMessage
 * string.
 */
namespace BraroNix.DeviceBinding
{
    internal class EnrollmentChallengeResponse
    {
        public State State { get; set; }
        public bool RequiresConfirmation { get; set; }
        public string ErrorMessage { get; set; }
    }
}
