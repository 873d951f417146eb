using System;
using System.Net;

namespace SELRANEX.Net.Services.Data
{
    /// <summary>
    /// Carries the HTTP status of a non-OK Klantbeeld response (Refit gives it as nullable; a
    /// response always has one).
    /// </summary>
    public class KlantbeeldException: Exception
    {
        public KlantbeeldException(HttpStatusCode? statusCode)
        {
            StatusCode = statusCode.GetValueOrDefault();
        }

        public HttpStatusCode StatusCode { get; private set; } 
    }
}
