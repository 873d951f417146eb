/*
 * Plain data holder with settable AppId and AppInstance strings, both null until assigned.
 */
namespace BraroNix.DeviceBinding
{
    internal class AccessCodeRequest
    {
        public string AppId { get; set; }
        public string AppInstance { get; set; }
    }
}
