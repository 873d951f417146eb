/*
 * Public holder of EmailAddress and AppId strings, and the address format is not checked.
 */
namespace BraroNix.DeviceBinding
{
    public class RequestActivationCodeRequest
    {
        public string EmailAddress { get; set; }
        public string AppId { get; set; }
    }
}
