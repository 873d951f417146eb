using System;
using System.Collections.Generic;
using BraroNix.Notification.SendV2.Enum;

namespace BraroNix.Notification.SendV2
{
    /// <summary>
    /// Part of NotificationRequest; combines an operating-system choice, a filter type and a list
    /// of values.
    /// </summary>
    public class RecipientFilter
    {
        public Enum.OperatingSystem OperatingSystem { get; set; }   
        public RecipientFilterType Type { get; set; }
        public List<string> Values { get; set; }
    }
}
