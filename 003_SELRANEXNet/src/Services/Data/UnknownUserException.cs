/*
 * Parameterless exception type that carries no message or data of its own.
 */
using System;

namespace SELRANEX.Net.Services.Data
{
    public class UnknownUserException : Exception
    {
        public UnknownUserException()
        {
        }
    }
}
