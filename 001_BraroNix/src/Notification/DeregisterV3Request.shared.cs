/*
 * Body that DeregisterAsync sends: the deregister type name plus a token or user key.
 */
using System;

namespace BraroNix.Notification
{
    internal class DeregisterV3Request
    {
        public string Type { get; set; }
        public string Value { get; set; }
    }
}
