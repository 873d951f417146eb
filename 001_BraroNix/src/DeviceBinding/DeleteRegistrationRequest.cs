/*
 * Holds UserKey and AppId strings with no checks, so either may stay null.
 */
namespace BraroNix.DeviceBinding
{
    internal class DeleteRegistrationRequest
    {
        public string UserKey { get; set; }
        public string AppId { get; set; }
    }
}
