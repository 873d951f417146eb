using System;

namespace SELRANEX.Net.Data.Models.Exceptions
{
    /// <summary>
    /// Reports a failed MNS registration or deregistration to analytics.
    /// </summary>
    public class MnsNotificationException : Exception
    {
        public MnsNotificationException(string message) : base(message) { }
    }
}
