/*
 * Holds EmailAddress and AppId strings, the same shape as RequestActivationCodeRequest but
 * internal.
 */
namespace BraroNix.DeviceBinding
{
    internal class UserRegistrationRequest
    {
        public string EmailAddress { get; set; }
        public string AppId { get; set; }
    }
}
