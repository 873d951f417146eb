/*
 * Carries the signature bytes returned by the token-signing endpoint.
 */
namespace BraroNix.PinServer.Shared.Responses
{
    public class SignTokenResponse
    {
        public byte[] Signature { get; set; }
    }
}
