namespace SELRANEX.Net.Services
{
    using BraroNix.Analytics;
    using BraroNix.Security;
    using SELRANEX.Net.Configuration;
    using SELRANEX.Net.Data.Models;
    using SELRANEX.Net.Services.Data;
    using System;
    using System.Collections.Generic;
    using System.IdentityModel.Tokens.Jwt;
    using System.IO;
    using System.Threading.Tasks;
    using Xamarin.Essentials;
    using Xamarin.Forms;

    /// <summary>
    /// Authentication service.
    /// </summary>
    public class AuthenticationService : JsonApiService, IAuthenticationService
    {
        #region Constants
        /// <summary>
        /// Alias under which Signing keeps this app's key pair. Every sign, export, generate and
        /// remove call here uses it, so changing it leaves the existing pair unreachable.
        /// </summary>
        private const string Key = "secret";
        #endregion

        #region Variables
        private readonly IEnrollmentService _enrollmentService;
        /// <summary>
        /// Holds the last authentication response. GetAccessToken reads it for analytics after a
        /// failure, so a failed run may report values from an earlier call.
        /// </summary>
        private AuthenticationResponse _authenticationResponse;
        private AccessCodeResponse _accessCodeResponse;
        /// <summary>
        /// The access-code response must carry this state before its code is signed. Any other
        /// state, except 90, ends authentication with false.
        /// </summary>
        private int _successState = 10;
        #endregion

        #region Public Methods
        /// <summary>
        /// Constructor for Authentication service class.
        /// </summary>
        /// <param name="enrollmentService">Enrollment service.</param>
        public AuthenticationService(IEnrollmentService enrollmentService)
        {
            _enrollmentService = enrollmentService;
        }

        /// <summary>
        /// Gets the access token, if not valid, new one is fetched.
        /// </summary>
        /// <returns>Returns string with access token.</returns>
        public async Task<string> GetAccessToken()
        {
            // Null both when nothing is stored and when the stored token is within five minutes of
            // expiry.
            string accessToken = await GetLocalToken();
            if (!string.IsNullOrEmpty(accessToken))
            {
                // Token is still valid.
                return accessToken;
            }

            // Token is expired, remove stored token.
            SecureStorage.Remove("Backend-Token");

            // Authenticate this device and return token.
            try
            {
                // A false result is turned into an exception so it goes through the same tracking
                // path as other authentication failures.
                bool authenticated = await AuthenticateDevice();
                if (!authenticated)
                {
                    throw new UnauthorizedAccessException("AuthenticateDevice result is false");
                }
            }
            catch (UnauthorizedAccessException authExeption)
            {
                var trackingData = new Dictionary<string, string>
                {
                    { "Method", nameof(GetAccessToken) },
                    { "ExceptionMessage", authExeption.Message ?? string.Empty },
                    { "AccessCodeResponse", $"{_accessCodeResponse}" },
                    { "AuthenticationResponse", $"{_authenticationResponse}" },
                };
                if (_authenticationResponse != null)
                {
                    trackingData.Add("AuthenticationResponse.State", $"{_authenticationResponse.State}");
                    // Only whether a token came back is recorded, never the token itself.
                    trackingData.Add("AuthenticationResponse.JsonWebToken", string.IsNullOrEmpty(_authenticationResponse.JsonWebToken) ? string.Empty : "<redacted>");
                    trackingData.Add("AuthenticationResponse.Message", _authenticationResponse.Message ?? string.Empty);
                }

                if (_accessCodeResponse != null)
                {
                    trackingData.Add("AccessCodeResponse.AccessCode", _accessCodeResponse.AccessCode ?? string.Empty);
                }

                Analytics.TrackHandledException(authExeption, trackingData);
            }
            catch (UnknownUserException unknownUserException)
            {
                Analytics.TrackHandledException(unknownUserException, new Dictionary<string, string>
                {
                    { "Method", nameof(GetAccessToken) }
                });
                // Persisted, so the unknown-user flag survives restarts.
                Preferences.Set("MacUserUnknown", true);
            }
            catch (AggregateException exception)
            {
                Analytics.TrackHandledException(exception, new Dictionary<string, string>
                {
                    { "Method", nameof(GetAccessToken) },
                    { "ExceptionMessage", exception.Message },
                    { "Stacktrace", exception.StackTrace },
                    { "InnerException", $"{exception.InnerException}" },
                    { "InnerException StackTrace", exception.InnerException?.StackTrace ?? string.Empty }
                });
            }

            // Reads storage again instead of returning the response token, so the same five-minute
            // margin applies. Null after any caught failure. Exception types other than the three
            // caught reach the caller.
            return await GetLocalToken();
        }

        /// <summary>
        /// Authenticates this device.
        /// </summary>
        /// <returns>Returns result as boolean.</returns>
        public async Task<bool> AuthenticateDevice()
        {
            // Get device identifier.
            string appInstance = GetAppInstanceId();

            // Two round trips. First an access code is requested for this app instance. Then that
            // code is signed with the device key and posted back in exchange for a JWT.
            AccessCodeRequest accessCodeRequest = new AccessCodeRequest
            {
                AppId = GlobalAppSettings.Settings.MacAppId,
                AppInstance = appInstance
            };

            // Get access code.
            _accessCodeResponse = await Post<AccessCodeResponse>(Path.Combine(GlobalAppSettings.Settings.MacEndpointUrl, "v3/authentication/requestaccesscode"), accessCodeRequest);

            // State 90 throws UnknownUserException, which GetAccessToken catches. A null response
            // skips this branch and ends in false.
            if (_accessCodeResponse?.State == 90)
            {
                throw new UnknownUserException();
            }
            else if (_accessCodeResponse != null && !string.IsNullOrEmpty(_accessCodeResponse.AccessCode) && _accessCodeResponse.State == _successState)
            {
                // Initiate signing service.
                byte[] signature = Signing.Sign(Key, _accessCodeResponse.AccessCode);

                // Create request to authenticate this device.
                AuthenticationRequest authenticationRequest = new AuthenticationRequest
                {
                    AppId = GlobalAppSettings.Settings.MacAppId,
                    AppInstance = appInstance,
                    SignedAccessCode = Convert.ToBase64String(signature)
                };

                // Authenticate this device.
                _authenticationResponse = await Post<AuthenticationResponse>(Path.Combine(GlobalAppSettings.Settings.MacEndpointUrl, "authentication/authenticate"), authenticationRequest);
                // State 50 resets and restarts the app, then returns false. GetAccessToken then
                // throws and tracks the failure.
                if (_authenticationResponse != null && _authenticationResponse.State == 50)
                {
                    // Auth key rotation forced reset
                    Analytics.TrackEvent("MAC Authenticatie", "Authenticatie mislukt, reset app", "State 50");
                    await (Application.Current as App).ResetAndRestartAppAsync();
                    return false;
                }
                else if (_authenticationResponse != null && !string.IsNullOrEmpty(_authenticationResponse.JsonWebToken))
                {
                    // Store token in secure storage.
                    await SecureStorage.SetAsync("Backend-Token", _authenticationResponse.JsonWebToken);
                }
                else
                {
                    // Reached when the state is not 50 and no token came back, including a null
                    // response.
                    return false;
                }

                return true;
            }

            // Null response, empty access code, or a state other than the success state.
            return false;
        }

        /// <summary>
        /// Starts enrollment process.
        /// </summary>
        /// <param name="activationCode">Unique activation code.</param>
        /// <returns>Returns details to continue process as <see cref="EnrollmentChallengeResponse"/>.</returns>
        public async Task<EnrollmentChallengeResponse> StartEnrollment(string activationCode)
        {
            // Null or empty codes return null without a network call.
            if (!string.IsNullOrEmpty(activationCode))
            {
                // Creates the key pair if none exists, so the first enrollment also generates the
                // device key.
                byte[] publicKeyBytes = GetPublicKey(true);
                // Null only when key generation failed. Nothing is sent in that case.
                if (publicKeyBytes != null)
                {
                    // Signed with the same key pair whose public half goes in the request, so the
                    // server can verify the signature against it.
                    byte[] signature = Signing.Sign(Key, activationCode);

                    EnrollmentChallengeRequest request = new EnrollmentChallengeRequest
                    {
                        AppId = GlobalAppSettings.Settings.MacAppId,
                        AppInstance = GetAppInstanceId(),
                        PublicKey = Convert.ToBase64String(publicKeyBytes),
                        SignedAccessCode = Convert.ToBase64String(signature)
                    };

                    return await _enrollmentService.SendEnrollmentChallenge(request);
                }
            }

            return null;
        }

        /// <summary>
        /// Gets signed appinstance.
        /// </summary>
        /// <returns>Returns signed appinstance as string.</returns>
        public string GetSignedAppInstance()
        {
            // A NullReferenceException while signing is treated as a broken key pair. The pair is
            // removed and signing is tried once more, after GetPublicKey creates a new pair.
            try
            {
                GetPublicKey(true);
                // Base64Url swaps '+' and '/' for URL-safe characters and drops '=' padding, so
                // the value can go into a URL unescaped.
                return Microsoft.AspNetCore.WebUtilities.WebEncoders.Base64UrlEncode(Signing.Sign(Key, GetAppInstanceId()));
            }
            catch (NullReferenceException)
            {
                // Remove key pair.
                Signing.RemoveKeyPair(Key);

                // Try once more with a new key pair.
                GetPublicKey(true);
                return Microsoft.AspNetCore.WebUtilities.WebEncoders.Base64UrlEncode(Signing.Sign(Key, GetAppInstanceId()));
            }
        }

        /// <summary>
        /// Gets current device appinstance. Generates a new one if there is no appinstance present.
        /// </summary>
        /// <returns>Returns appinstance as string.</returns>
        public string GetAppInstanceId()
        {
            // A new GUID is made on every call but stored only on the first. Later calls return
            // the stored value and discard the new one.
            string appInstance = Preferences.Get("AppInstance", Guid.NewGuid().ToString());
            if (!Preferences.ContainsKey("AppInstance"))
            {
                Preferences.Set("AppInstance", appInstance);
            }

            return appInstance;
        }

        /// <summary>
        /// Gets the public key associated with this app..
        /// </summary>
        /// <param name="generateIfNull">Determine if a new one will be generated if there is no key pair already present in this service. Defaults to True.</param>
        /// <returns>Returns a byte array with the key if there is one.</returns>
        public byte[] GetPublicKey(bool generateIfNull = true)
        {
            // Null and empty exports both count as "no key pair".
            byte[] result = Signing.ExportPublicKey(Key);

            // With generateIfNull false, a missing key is returned as it is, which may be null or
            // empty.
            if (generateIfNull && (result == null || result.Length == 0))
            {
                // Generate new key pair.
                if (Signing.GenerateKeyPair(Key))
                {
                    // Retry export.
                    result = Signing.ExportPublicKey(Key);
                }
                else
                {
                    return null;
                }
            }

            return result;
        }

        /// <summary>
        /// Check if this device has private key.
        /// </summary>
        /// <returns>Returns true or false.</returns>
        public bool HasPrivateKey()
        {
            try
            {
                // Probe only: the signature is discarded. Any exception from signing counts as no
                // usable private key.
                Signing.Sign(Key, "dummy");
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Reset authentication.
        /// </summary>
        public void Reset()
        {
            // Removes only the key pair. The stored token and the AppInstance value stay.
            Signing.RemoveKeyPair(Key);
        }
        #endregion

        #region Private Methods
        private async Task<string> GetLocalToken()
        {
            string storedAccessToken = await SecureStorage.GetAsync("Backend-Token");

            if (!string.IsNullOrEmpty(storedAccessToken))
            {
                // Check if token is expired.
                JwtSecurityToken securityToken = new JwtSecurityToken(storedAccessToken);
                // Reads the claims without checking the signature. A malformed stored string makes
                // the constructor throw. With a five-minute margin, a token valid to 12:04 is
                // already treated as expired at 12:00.
                if (securityToken.ValidTo > DateTime.UtcNow.AddMinutes(5))
                {
                    return storedAccessToken;
                }
            }

            return null;
        }
        #endregion
    }
}
