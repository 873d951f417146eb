/*
 * Runs the client side of a PIN-server protocol, keeping one registration per device in secure
 * storage. Registration asks the server for two random masks, encrypts the secret locally with
 * CryptoAlgorithm, and posts the masks with the PIN hash. RegistrationData is persisted only after
 * the server accepts. Verification and token signing each bump and persist a session counter, send
 * a counter-salted PIN hash inside a transport-encrypted container, and roll the counter back when
 * the transport or server reports an error. InitializeAsync must run first so that IsRegistered
 * reflects stored data, because DecryptSecretAsync and DeregisterAsync check that flag.
 */
using BraroNix.Configuration;
using BraroNix.Extensions;
using BraroNix.Logging;
using BraroNix.Network;
using BraroNix.Network.Shared;
using BraroNix.Security;
using BraroNix.PinServer.Shared.Requests;
using BraroNix.PinServer.Shared.Responses;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace BraroNix.PinServer
{
    internal class PinServerInstance
    {
        readonly ICryptoAlgorithm _cryptoAlgorithm;
        readonly string _publicKey;
        readonly Configuration.Configuration _configuration;
        /// <summary>
        /// Holds the single RegistrationData under a fixed storage key; each method reads or writes
        /// the whole object.
        /// </summary>
        readonly SecureValueStorage<RegistrationData> _secureValueStorageRegistration;
        /// <summary>
        /// The AppId header is sent with every request this class makes.
        /// </summary>
        readonly Dictionary<string, string> _requestHeaders;

        /// <summary>
        /// Stays false until InitializeAsync finds stored data or RegisterPincodeAsync succeeds;
        /// DeregisterAsync resets it.
        /// </summary>
        internal bool IsRegistered { get; private set; }

        internal PinServerInstance(TargetEnvironment targetEnvironment, string appId, string publicKeyApp)
        {
            this._cryptoAlgorithm = new CryptoAlgorithm();
            this._publicKey = publicKeyApp;
            this._configuration = Configuration.Configuration.GetConfiguration(targetEnvironment);
            this._secureValueStorageRegistration = SecureValueStorage<RegistrationData>.Initialize("secureStorageDictionaryKey");
            this._requestHeaders = new Dictionary<string, string> { { "AppId", appId } };
        }

        internal async Task InitializeAsync()
        {
            var registration = await this._secureValueStorageRegistration.GetValueAsync();

            this.IsRegistered = registration != null;
        }

        internal async Task<PincodeRegistrationResult> RegisterPincodeAsync(byte[] pincodeHash, string secret)
        {
            // Only a known lack of internet stops the call; NetworkAccess.Unknown is let through,
            // so the request is tried anyway.
            if (Connectivity.NetworkAccess != NetworkAccess.Internet && Connectivity.NetworkAccess != NetworkAccess.Unknown)
            {
                return new PincodeRegistrationResult { PincodeResultStatus = PincodeResultStatus.NoConnectivity };
            }

            // The enroll call sends an empty container and expects back the two base64 masks that
            // the rest of registration depends on.
            var response = await Network.Network.PostAsync<EnrollResponse>(
                UrlBuilder.Combine(this._configuration.PinServerUrl, "api/Registration/Enroll"), new DataContainer(), this._configuration.PinServerDataPower, null, this._requestHeaders);

            // A missing mask counts as failure even on a successful response, because Encrypt
            // cannot run without both.
            if (!response.IsSuccess || response.Result == null
                                    || string.IsNullOrEmpty(response.Result.Base64RandomKey)
                                    || string.IsNullOrEmpty(response.Result.Base64RandomValue))
            {
                return new PincodeRegistrationResult
                { PincodeResultStatus = this.ResultStatusForResponse(response) };
            }

            var randomKey = Convert.FromBase64String(response.Result.Base64RandomKey);
            var randomValue = Convert.FromBase64String(response.Result.Base64RandomValue);
            // MaxBytes records the value-mask length so that later response masks can be sized
            // from it.
            var registration = new RegistrationData
            {
                UserId = System.Guid.NewGuid().GetSha256Hash(),
                MaxBytes = randomValue.Length
            };
            // Encrypt fills registration.KeyData with the masked IV and key; exceptions from this
            // point on are not caught here and reach the caller.
            var cryptoParts = this._cryptoAlgorithm.Encrypt(secret, registration, randomKey, randomValue);
            var url = UrlBuilder.Combine(this._configuration.PinServerUrl, "api/Registration/AddRegistration");
            var request = new RegistrationRequest
            {
                PinHash = pincodeHash,
                RandomKeyBytes = cryptoParts.RandomKeyBytes,
                RandomValueBytes = cryptoParts.RandomValueBytes,
                UserId = registration.UserId
            };
            // No transport key is passed, so EncryptData makes and keeps its own; the plain string
            // reply needs no decryption.
            var container = this.SerializeAndEncryptData(request);
            var newLoginResponse = await Network.Network.PostAsync<string>(
                url, container, this._configuration.PinServerDataPower, null, this._requestHeaders);

            if (!newLoginResponse.IsSuccess)
            {
                return new PincodeRegistrationResult
                { PincodeResultStatus = this.ResultStatusForResponse(newLoginResponse) };
            }

            // Stored only after the server accepted, so a failed post leaves no local registration
            // and IsRegistered unchanged.
            await this._secureValueStorageRegistration.SetValueAsync(registration);

            this.IsRegistered = true;

            // Returns the plain AES key and the ciphertext to the caller; that ciphertext is what
            // DecryptSecretAsync later takes as its secret.
            return new PincodeRegistrationResult
            {
                PincodeResultStatus = PincodeResultStatus.PincodeSuccess,
                DatabaseEncryptionKey = cryptoParts.KeyData,
                DatabaseSecureData = cryptoParts.ValueData
            };
        }

        internal async Task<PincodeVerificationResult> VerifyPincodeAsync(byte[] pincodeHash)
        {
            if (Connectivity.NetworkAccess != NetworkAccess.Internet && Connectivity.NetworkAccess != NetworkAccess.Unknown)
            {
                return new PincodeVerificationResult { PincodeResultStatus = PincodeResultStatus.NoConnectivity };
            }

            try
            {
                // If nothing was ever registered the value is null; the next line then throws, and
                // the call ends as UnknownException.
                var registration = await this._secureValueStorageRegistration.GetValueAsync();
                // The increment is persisted before sending so that stored state matches the hash
                // sent; for example, counter 4 becomes 5 and the hash is computed over 5 and the
                // PIN hash.
                registration.SessionCounter++;
                await this._secureValueStorageRegistration.SetValueAsync(registration);
                byte[] randomBytesMask;
                using (var rng = new RNGCryptoServiceProvider())
                {
                    // The mask is MaxBytes + 300 bytes long so it can cover a decrypted reply
                    // longer than the value mask; a reply longer than the mask makes ApplyXor
                    // throw, which ends as UnknownException.
                    randomBytesMask = new byte[registration.MaxBytes + 300];
                    rng.GetBytes(randomBytesMask);
                }
                var request = new ValidatePinRequest
                {
                    HashedPin = this.GetPinCodeHash(pincodeHash, registration.SessionCounter),
                    OneTimeCredentialKey = registration.UserId,
                    RandomBytesMask = randomBytesMask,
                    SessionCounter = registration.SessionCounter
                };
                // Kept locally because the reply is decrypted with this key's AES key; only its
                // random bytes leave the device, RSA-wrapped.
                var transportKey = TransportLayerKey.Generate();
                var container = this.SerializeAndEncryptData(request, transportKey);
                var verificationResponse = await Network.Network.PostAsync<RegistrationResponse>(
                    UrlBuilder.Combine(this._configuration.PinServerUrl, "api/Verify/CheckPincode"), container, this._configuration.PinServerDataPower, null, this._requestHeaders);

                // If the response is successful, process the result
                if (verificationResponse.IsSuccess && verificationResponse.Result != null)
                {
                    // Decrypt the response
                    var decryptedValue = PinServerTransport.DecryptData(transportKey.Key, verificationResponse.Result.Data);
                    // DecryptData returns an empty array when decryption fails; the JSON is then
                    // empty, loginResponse comes back null, and the exception that follows is
                    // caught below.
                    XorHelper.ApplyXor(decryptedValue, randomBytesMask);
                    var jsonString = System.Text.Encoding.UTF8.GetString(decryptedValue);
                    var loginResponse = JsonConvert.DeserializeObject<LoginDataReponse>(jsonString);
                    // Works on a copy so the stored masked KeyData stays unchanged.
                    var keyData = new byte[registration.KeyData.Length];
                    Array.Copy(registration.KeyData, keyData, keyData.Length);
                    XorHelper.ApplyXor(keyData, Convert.FromBase64String(loginResponse.RandomKeyData));
                    // The unmasked key data is the IV followed by the key: with 48 bytes, bytes
                    // 0–15 are the IV and bytes 16–47 are the 32-byte AES key returned here.
                    var finalKey = new byte[32];
                    Array.Copy(keyData, 16, finalKey, 0, finalKey.Length);

                    return new PincodeVerificationResult
                    {
                        PincodeResultStatus = PincodeResultStatus.PincodeSuccess,
                        DatabaseEncryptionKey = finalKey,
                        LoginResponse = loginResponse
                    };
                }
                else if (! string.IsNullOrEmpty(verificationResponse.ErrorMessage) || verificationResponse.Exception != null || verificationResponse.StatusCode != 200)
                {
                    // We have an issue, decrease the session counter
                    registration = await this._secureValueStorageRegistration.GetValueAsync();
                    // Rereads storage before decrementing so the stored counter returns to its
                    // value from before this call; an empty reply with status 200 takes the path
                    // below and keeps the increment.
                    registration.SessionCounter--;
                    await this._secureValueStorageRegistration.SetValueAsync(registration);
                    return new PincodeVerificationResult
                    {
                        PincodeResultStatus = this.ResultStatusForResponse(verificationResponse)
                    };
                }

                // The response didn't have any errormessages and a statuscode is 200, but there is no result, so it's a failed attempt
                return new PincodeVerificationResult
                    { PincodeResultStatus = PincodeResultStatus.PincodeFailed };

            } catch (Exception e)
            {
                // Any exception, including storage, decryption or JSON failures, becomes
                // UnknownException, and only its message is logged.
                Logging.Logging.InternalLog(LogLevel.Error, $"Exception occured: {e.Message}");
                return new PincodeVerificationResult() { PincodeResultStatus = PincodeResultStatus.UnknownException };
            }
        }

        /// <summary>
        /// Follows the same counter, mask and transport steps as VerifyPincodeAsync but also sends
        /// the token, and returns the server's result as received without decrypting it.
        /// </summary>
        internal async Task<SignTokenResult> SignTokenAsync(byte[] pincodeHash, byte[] token)
        {
            if (Connectivity.NetworkAccess != NetworkAccess.Internet && Connectivity.NetworkAccess != NetworkAccess.Unknown)
            {
                return new SignTokenResult { PincodeResultStatus = PincodeResultStatus.NoConnectivity };
            }

            try
            {
                var registration = await this._secureValueStorageRegistration.GetValueAsync();
                registration.SessionCounter++;
                await this._secureValueStorageRegistration.SetValueAsync(registration);
                byte[] randomBytesMask;
                using (var rng = new RNGCryptoServiceProvider())
                {
                    randomBytesMask = new byte[registration.MaxBytes + 300];
                    rng.GetBytes(randomBytesMask);
                }
                var request = new SignTokenRequest
                {
                    HashedPin = this.GetPinCodeHash(pincodeHash, registration.SessionCounter),
                    OneTimeCredentialKey = registration.UserId,
                    RandomBytesMask = randomBytesMask,
                    SessionCounter = registration.SessionCounter,
                    Token = token
                };
                var transportKey = TransportLayerKey.Generate();
                var container = this.SerializeAndEncryptData(request, transportKey);
                var verificationResponse = await Network.Network.PostAsync<SignTokenResponse>(
                    UrlBuilder.Combine(this._configuration.PinServerUrl, "api/Token/Sign"), container, this._configuration.PinServerDataPower, null, this._requestHeaders);

                // If the response is successful, process the result
                if (verificationResponse.IsSuccess && verificationResponse.Result != null)
                {
                    return new SignTokenResult
                    {
                        PincodeResultStatus = PincodeResultStatus.PincodeSuccess,
                        SignTokenResponse = verificationResponse.Result,
                    };
                }
                else if (!string.IsNullOrEmpty(verificationResponse.ErrorMessage) || verificationResponse.Exception != null || verificationResponse.StatusCode != 200)
                {
                    // We have an issue, decrease the session counter
                    registration = await this._secureValueStorageRegistration.GetValueAsync();
                    // As in verification, an error the server or transport reports restores the
                    // counter, while an empty reply with status 200 keeps it.
                    registration.SessionCounter--;
                    await this._secureValueStorageRegistration.SetValueAsync(registration);
                    return new SignTokenResult
                    {
                        PincodeResultStatus = this.ResultStatusForResponse(verificationResponse)
                    };
                }

                // The response didn't have any errormessages and a statuscode is 200, but there is no result, so it's a failed attempt
                return new SignTokenResult
                    { PincodeResultStatus = PincodeResultStatus.PincodeFailed };

            }
            catch (Exception e)
            {
                Logging.Logging.InternalLog(LogLevel.Error, $"Exception occured: {e.Message}");
                return new SignTokenResult() { PincodeResultStatus = PincodeResultStatus.UnknownException };
            }
        }

        /// <summary>
        /// Makes no network call; it needs the LoginDataReponse from a successful verification for
        /// both masks, plus the encrypted bytes returned at registration.
        /// </summary>
        internal async Task<DecryptSecretResult> DecryptSecretAsync(LoginDataReponse loginResponse, byte[] secret)
        {
            if (!this.IsRegistered)
            {
                return new DecryptSecretResult() { PincodeResultStatus = PincodeResultStatus.NoRegistration };
            }

            try
            {
                // Decrypt the data and save it in the JWT CryptoPart object
                var registration = await this._secureValueStorageRegistration.GetValueAsync();
                // Decrypt unmasks the stored KeyData with the key mask and the plaintext with the
                // value mask; any decryption or decoding failure ends as UnknownException.
                var decryptedSecret = this._cryptoAlgorithm.Decrypt(Convert.FromBase64String(loginResponse.RandomKeyData), registration.KeyData, Convert.FromBase64String(loginResponse.RandomValueData), secret);
                return new DecryptSecretResult { PincodeResultStatus = PincodeResultStatus.PincodeSuccess, Secret = decryptedSecret };
            } catch (Exception e)
            {
                Logging.Logging.InternalLog(LogLevel.Error, $"Exception occured: {e.Message}");
                return new DecryptSecretResult() { PincodeResultStatus = PincodeResultStatus.UnknownException };
            }
        }

        internal async Task<PincodeUnregisterResult> DeregisterAsync()
        {
            if (!this.IsRegistered)
            {
                return new PincodeUnregisterResult() { PincodeResultStatus = PincodeResultStatus.NoRegistration };
            }

            if (Connectivity.NetworkAccess != NetworkAccess.Internet && Connectivity.NetworkAccess != NetworkAccess.Unknown)
            {
                return new PincodeUnregisterResult() { PincodeResultStatus = PincodeResultStatus.NoConnectivity };
            }

            try
            {
                var registration = await this._secureValueStorageRegistration.GetValueAsync();
                // The raw UserId bytes are transport-encrypted directly, without BinaryFormatter
                // serialization.
                var container = PinServerTransport.EncryptData(registration.UserId, this._publicKey);
                var response = await Network.Network.PostAsync<RegistrationResponse>(
                    UrlBuilder.Combine(this._configuration.PinServerUrl, "api/Registration/DeleteRegistration"), container, this._configuration.PinServerDataPower, null, this._requestHeaders);

                // Local data is deleted only after the server confirms, so a failed call leaves
                // the device registered.
                if (!response.IsSuccess)
                {
                    return new PincodeUnregisterResult { PincodeResultStatus = this.ResultStatusForResponse(response) };
                }

                // We need to remove the registration, because it's done on PinServer
                await this._secureValueStorageRegistration.DeleteAsync();

                this.IsRegistered = false;

                // Unregister the pincode
                return new PincodeUnregisterResult() { PincodeResultStatus = PincodeResultStatus.PincodeSuccess };
            }
            catch (Exception e)
            {
                Logging.Logging.InternalLog(LogLevel.Error, $"Exception occured: {e.Message}");
                return new PincodeUnregisterResult() { PincodeResultStatus = PincodeResultStatus.UnknownException };
            }
        }

        /// <summary>
        /// Status 0 or a TimeoutException maps to NetworkTimeout; every other failure, including
        /// 4xx and 5xx codes, maps to ServerError.
        /// </summary>
        PincodeResultStatus ResultStatusForResponse<T>(NetworkResponse<T> response)
        {
            // StatusCode 0 = no connectivity
            if (response.StatusCode == 0 || response.Exception?.GetType() == typeof(System.TimeoutException))
            {
                return PincodeResultStatus.NetworkTimeout;
            }

            return PincodeResultStatus.ServerError;
        }

        /// <summary>
        /// BinaryFormatter requires the request type to be marked [Serializable]; when aesKey is
        /// null, EncryptData creates a key the caller never sees.
        /// </summary>
        DataContainer SerializeAndEncryptData(object data, TransportLayerKey aesKey = null)
        {
            var binaryFormatter = new BinaryFormatter();
            var memoryStream = new MemoryStream();
            binaryFormatter.Serialize(memoryStream, data);

            return PinServerTransport.EncryptData(memoryStream.ToArray(), this._publicKey, aesKey);
        }

        /// <summary>
        /// Hashes with SHA-256 the 4 counter bytes from BitConverter (machine byte order, so
        /// counter 5 gives 05 00 00 00 on little-endian hardware) followed by the PIN hash, so the
        /// same PIN yields a different 32-byte value each session.
        /// </summary>
        byte[] GetPinCodeHash(byte[] pincodeHash, int sessionCounter)
        {
            var sessionCounterBytes = BitConverter.GetBytes(sessionCounter);
            var combinedHash = new byte[pincodeHash.Length + sessionCounterBytes.Length];
            Array.Copy(sessionCounterBytes, combinedHash, sessionCounterBytes.Length);
            Array.Copy(pincodeHash, 0, combinedHash, sessionCounterBytes.Length, pincodeHash.Length);
            byte[] hash;
            using (var hasher = new SHA256Managed())
            {
                hash = hasher.ComputeHash(combinedHash);
            }

            return hash;
        }
    }
}
