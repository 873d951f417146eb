/*
 * Carries nothing beyond Exception's defaults and has only a parameterless constructor.
 */
using System;

namespace SELRANEX.Net.Services.Data
{
    public class NoToeslagException : Exception
    {
        public NoToeslagException() { }
    }
}
