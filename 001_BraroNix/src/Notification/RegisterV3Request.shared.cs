/*
 * Body that RegisterAsync sends, carrying the device token, platform and version details, topics
 * and an optional username.
 */
using System;
using System.Collections.Generic;

namespace BraroNix.Notification
{
    internal class RegisterV3Request
    {
        public string DeviceToken { get; set; }
        public string OperatingSystem { get; set; }
        public string OperatingSystemVersion { get; set; }
        public string AppVersion { get; set; }
        /// <summary>
        /// Passed straight from RegisterAsync's topics argument, so it may be null.
        /// </summary>
        public List<string> Topics { get; set; }
        public string Username { get; set; }
    }
}
