/*
 * Carries one request's outcome: status, raw body, typed result, error text, exception and SSL
 * pinning failure flags.
 */
using System;

namespace BraroNix.Network
{
    public class NetworkResponse<T>
    {
        public bool IsSuccess { get; set; }
        public string RawResult { get; set; }
        public T Result { get; set; }
        public int StatusCode { get; set; }
        public bool IsSSLFailure { get; set; }
        public bool IsSSLFailureBecauseOfExpiredPins { get; set; }
        public string ErrorMessage { get; set; }
        public Exception Exception { get; set; }
    }
}
