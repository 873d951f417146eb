using System.Collections.Generic;

namespace BraroNix.Notification.SendV2
{
    /// <summary>
    /// Pairs a localization key with a list of values.
    /// </summary>
    public class LocalizedString
    {
        public string Key { get; set; }
        public List<string> Values { get; set; }
    }
}
