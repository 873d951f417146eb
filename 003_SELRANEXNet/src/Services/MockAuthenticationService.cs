namespace SELRANEX.Net.Services
{
    using System;
    using System.Text;
    using System.Threading.Tasks;
    using SELRANEX.Net.Data.Enums;
    using SELRANEX.Net.Data.Models;
    using Xamarin.Essentials;

    /// <summary>
    /// Authentication for the datalab test flow: no DigiD, no MAC and no device key. The backend
    /// knows the user by the BSN the datalab pages chose (sent as X-Toeslagen-Bsn), so there is no
    /// access token and enrolment succeeds at once.
    /// </summary>
    public class MockAuthenticationService : IAuthenticationService
    {
        public Task<string> GetAccessToken()
        {
            return Task.FromResult(string.Empty);
        }

        public Task<EnrollmentChallengeResponse> StartEnrollment(string activationCode)
        {
            return Task.FromResult(new EnrollmentChallengeResponse { State = EnrollmentStatus.Ok });
        }

        public Task<bool> AuthenticateDevice()
        {
            return Task.FromResult(true);
        }

        /// <summary>
        /// Nothing signs here; the app instance goes as it is, Base64Url encoded.
        /// </summary>
        public string GetSignedAppInstance()
        {
            return Microsoft.AspNetCore.WebUtilities.WebEncoders.Base64UrlEncode(Encoding.UTF8.GetBytes(GetAppInstanceId()));
        }

        /// <summary>
        /// Kept in Preferences like the real service, so it lasts until the app is reset.
        /// </summary>
        public string GetAppInstanceId()
        {
            if (!Preferences.ContainsKey("AppInstance"))
            {
                Preferences.Set("AppInstance", Guid.NewGuid().ToString());
            }

            return Preferences.Get("AppInstance", null);
        }

        /// <summary>
        /// The app instance stands in for the device's public key, so the PIN hash keeps one salt
        /// per installation.
        /// </summary>
        public byte[] GetPublicKey(bool generateIfNull = true)
        {
            return Encoding.UTF8.GetBytes(GetAppInstanceId());
        }

        /// <summary>
        /// There is no key pair that a backup could lose.
        /// </summary>
        public bool HasPrivateKey()
        {
            return true;
        }

        public void Reset()
        {
        }
    }
}
