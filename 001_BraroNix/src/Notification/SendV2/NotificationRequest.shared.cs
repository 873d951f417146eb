using System.Collections.Generic;

namespace BraroNix.Notification.SendV2
{
    /// <summary>
    /// Body that SendNotificationAsync posts: recipient filter, content, custom key-value data, and
    /// dry-run and background flags.
    /// </summary>
    public class NotificationRequest
    {
        public bool DryRun { get; set; }
        public bool Background { get; set; }
        public RecipientFilter RecipientFilter { get; set; }
        public Dictionary<string, string> Data { get; set; }
        public Content Content { get; set; }
    }
}
