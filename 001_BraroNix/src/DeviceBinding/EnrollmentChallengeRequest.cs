/*
 * Holds five strings, UserKey, AppId, AppInstance, PublicKey and SignedAccessCode, with no
 * validation here.
 */
namespace BraroNix.DeviceBinding
{
    internal class EnrollmentChallengeRequest
    {
        public string UserKey { get; set; }
        public string AppId { get; set; }
        public string AppInstance { get; set; }
        public string PublicKey { get; set; }
        public string SignedAccessCode { get; set; }
    }
}
