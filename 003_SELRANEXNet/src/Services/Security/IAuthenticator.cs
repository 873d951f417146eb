using System;
using System.Threading.Tasks;

namespace SELRANEX.Net.Services.Security
{
    /// <summary>
    /// PIN and biometric login as the security layer and the PIN pages use it.
    /// </summary>
    public interface IAuthenticator
    {
        bool IsAuthenticated { get; }

        bool IsLoginWithBiometricsAvailable { get; }

        bool IsBiometricsSupported { get; }

        string BiometricsTypeAsString { get; }

        bool LoginWithBiometrics();

        void SetTouchIdDatabaseKeyExpiresWithinFourHours();

        Task<Tuple<bool, string>> LoginWithPincode(byte[] pincode);

        Task<bool> RegisterPin(byte[] pincode, bool isFingerprintUseWanted);
    }
}
