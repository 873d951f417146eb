/*
 * Exception with no message or data, thrown when the Klantbeeld reply is 204 NoContent.
 */
using System;

namespace SELRANEX.Net.Services.Data
{
    public class OverledenBurgerException : Exception
    {
        public OverledenBurgerException()
        {
        }
    }
}
