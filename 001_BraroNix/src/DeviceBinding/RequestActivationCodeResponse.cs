/*
 * Public wrapper around one State value, with no other fields.
 */
namespace BraroNix.DeviceBinding
{
    public class RequestActivationCodeResponse
    {
        public State State { get; set; }
    }
}
