/*
 * Holds AppId, AppInstance and SignedAccessCode strings, and nothing here checks or fills them.
 */
namespace BraroNix.DeviceBinding
{
    internal class AuthenticationRequest
    {
        public string AppId { get; set; }
        public string AppInstance { get; set; }
        public string SignedAccessCode { get; set; }
    }
}
