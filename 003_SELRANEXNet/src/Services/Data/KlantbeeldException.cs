using System;
using System.Net;

namespace SELRANEX.Net.Services.Data
{
    /// <summary>
    /// Carries the HTTP status of a non-OK Klantbeeld response.
    /// </summary>
    public class KlantbeeldException: Exception
    {
        public KlantbeeldException(HttpStatusCode statusCode)
        {
            StatusCode = statusCode;
        }

        public HttpStatusCode StatusCode { get; private set; } 
    }
}
