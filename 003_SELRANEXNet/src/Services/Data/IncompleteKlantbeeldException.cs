/*
 * Exception with only a parameterless constructor and no extra data.
 */
using System;

namespace SELRANEX.Net.Services.Data
{
    public class IncompleteKlantbeeldException : Exception
    {
        public IncompleteKlantbeeldException() { }
    }
}
