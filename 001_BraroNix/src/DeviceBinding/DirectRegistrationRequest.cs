/*
 * Holds four strings, UserKey, AppId, AppInstance and SignedAppInstance, with no validation.
 */
namespace BraroNix.DeviceBinding
{
    internal class DirectRegistrationRequest
    {
        public string UserKey { get; set; }
        public string AppId { get; set; }
        public string AppInstance { get; set; }
        public string SignedAppInstance { get; set; }
    }
}
