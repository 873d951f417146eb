using System.Collections.Generic;

namespace BraroNix.Notification.SendV2
{
    /// <summary>
    /// Result of a successful SendNotificationAsync: device-token counts in total and per platform,
    /// and the tokens listed as expired or unknown.
    /// </summary>
    public class NotificationResponse
    {
        public int NumberOfDeviceTokensTotal { get; set; }
        public int NumberOfDeviceTokensiOS { get; set; }
        public int NumberOfDeviceTokensAndroid { get; set; }
        public List<string> ExpiredOrUnknownDeviceTokens { get; set; }
    }
}
