using System;

namespace SELRANEX.Net.Data.Models.Exceptions
{
    /// <summary>
    /// Thrown before a call when the device has no internet connection.
    /// </summary>
    public class NoConnectionException : Exception
    {
        public NoConnectionException(string message) : base(message) { }
    }
}
