/*
 * ServerPinAuthenticator.LoginWithPincode throws this once no wrong PIN attempts remain; it
 * carries no extra data.
 */
using System;

namespace SELRANEX.Net.Services.Security
{
    public class TooManyInvalidPinAttemptsException : Exception
    {
        public TooManyInvalidPinAttemptsException()
        {
        }

        public TooManyInvalidPinAttemptsException(string message)
            : base(message)
        {
        }
    }
}
