/*
 * Holds the public results of the PIN-server calls; each carries a PincodeResultStatus, and the
 * other fields are set only on PincodeSuccess.
 */
using BraroNix.PinServer.Shared.Responses;

namespace BraroNix.PinServer
{
    public class DecryptSecretResult
    {
        public PincodeResultStatus PincodeResultStatus { get; set; }
        public string Secret { get; set; }
    }

    public class PincodeRegistrationResult
    {
        public PincodeResultStatus PincodeResultStatus { get; set; }
        /// <summary>
        /// From registration: the plain AES key and the encrypted secret, which DecryptSecretAsync
        /// later takes back as its secret argument.
        /// </summary>
        public byte[] DatabaseEncryptionKey { get; set; }
        public byte[] DatabaseSecureData { get; set; }
    }

    public class PincodeUnregisterResult
    {
        public PincodeResultStatus PincodeResultStatus { get; set; }
    }

    public class PincodeVerificationResult
    {
        public PincodeResultStatus PincodeResultStatus { get; set; }

        public LoginDataReponse LoginResponse { get; set; }

        /// <summary>
        /// The 32-byte AES key recovered from the stored key data, the same key that registration
        /// returned.
        /// </summary>
        public byte[] DatabaseEncryptionKey { get; set; }
    }

    public class SignTokenResult
    {
        public PincodeResultStatus PincodeResultStatus { get; set; }
        public SignTokenResponse SignTokenResponse { get; set; }
    }
}
