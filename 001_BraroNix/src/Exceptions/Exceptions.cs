/*
 * Four exception types that carry only a message, passed straight to the base Exception. None adds
 * fields or behavior, so callers can tell these failures apart only by their type.
 */
using System;

namespace BraroNix.Exceptions
{
    public class NotInitializedException : Exception
    {
        public NotInitializedException(string message) : base(message)
        {
        }
    }

    public class SqlCipherDecryptionException : Exception
    {
        public SqlCipherDecryptionException(string message) : base(message)
        {
        }
    }

    public class DatabaseFailedUpgradeException : Exception
    {
        public DatabaseFailedUpgradeException(string message) : base(message)
        {
        }
    }

    public class NotificationSendException : Exception
    {
        public NotificationSendException(string message) : base(message)
        {
        }
    }
}
