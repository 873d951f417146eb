using System.Threading.Tasks;
using SELRANEX.Net.Data.Models;

namespace SELRANEX.Net.Services
{
    /// <summary>
    /// The authentication service
    /// </summary>
    public interface IAuthenticationService
    {
        /// <summary>
        /// Returns an Access token.
        /// </summary>
        /// <returns>Returns the AccessToken.</returns>
        Task<string> GetAccessToken();

        /// <summary>
        /// Posts an activation code and returns an <see cref="EnrollmentChallengeResponse"/> object.
        /// </summary>
        /// <param name="activationCode"></param>
        /// <returns>A task with results containing an <see cref="EnrollmentChallengeResponse"/> object.</returns>
        Task<EnrollmentChallengeResponse> StartEnrollment(string activationCode);

        /// <summary>
        /// Retrieves the authentication data and authenticate the device to the backendservice.
        /// </summary>
        /// <returns>True if succesful</returns>
        Task<bool> AuthenticateDevice();

        /// <summary>
        /// Gets the ecoded value of the app appInstance.
        /// </summary>
        /// <returns>Returns a encoded string of the app appInstance</returns>
        string GetSignedAppInstance();

        /// <summary>
        /// Gets the app instance id, returns null if the device is not authenticated.
        /// </summary>
        /// <returns>Returns the app instance id</returns>
        string GetAppInstanceId();

        /// <summary>
        /// Get the public key in the Base64 format.
        /// </summary>
        /// <returns>The public key if available, uses the command to generate a new one is null is encountered </returns>
        byte[] GetPublicKey(bool generateIfNull = true);

        /// <summary>
        /// States if this device has a private key
        /// </summary>
        /// <returns>True when this device has a private key in this keychain</returns>
        bool HasPrivateKey();

        /// <summary>
        /// Resets the authentication service for example when the app has been deactivated.
        /// </summary>
        void Reset();

    }
}
