/*
 * Extends the PIN validation request with a token carried as raw bytes.
 */
using System;

namespace BraroNix.PinServer.Shared.Requests
{
    [Serializable]
    class SignTokenRequest : ValidatePinRequest
    {
        public byte[] Token { get; set; }
    }
}
