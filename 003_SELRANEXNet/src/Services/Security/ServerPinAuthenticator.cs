/*
 * Authenticates the user with a PIN checked by a BraroNix PinServer, or with biometrics. The PIN
 * is combined with a public key and SHA-256 hashed before it is sent; on success the server
 * returns the database encryption key, which is placed in LocalStorage.FileEncryptionKey.
 * HardwareValueStorage keeps the wrong-PIN counter, the biometrics preference, a
 * biometrics-protected copy of the database key, and two activity timestamps that decide when that
 * copy expires. An encrypted, empty PinTest.txt written at registration lets a key be tested by
 * decrypting it. IsAuthenticated must already be true before the key is stored, or the timestamps
 * are not refreshed.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using BraroNix.Analytics;
using BraroNix.PinServer;
using BraroNix.Security;
using Microsoft.Extensions.DependencyInjection;
using SELRANEX.Net.Configuration;
using SELRANEX.Net.Data;
using SELRANEX.Net.DependencyServices;
using SELRANEX.Net.Resources;

namespace SELRANEX.Net.Services.Security
{
    public class ServerPinAuthenticator : IAuthenticator
    {
        private readonly IAuthenticationService _authenticationService;
        private readonly ISHA256Hasher _sHA256Hasher;

        /// <summary>
        /// Initializes a new instance of the <see cref="ServerPinAuthenticator"/> class.
        /// </summary>
        public ServerPinAuthenticator(IAuthenticationService authenticationService, IAuthenticationWithBiometrics authenticationWithBiometrics, ISHA256Hasher sHA256Hasher)
        {
            _authenticationService = authenticationService;
            _sHA256Hasher = sHA256Hasher;

            // This assigns a static setting on HardwareValueStorage, so every construction
            // overwrites it with the AppSettings value.
            HardwareValueStorage.AutologinBiometricUnlockWithinSeconds = AppSettings.AutologinBiometricUnlockWithinSeconds;
            BiometricsType = authenticationWithBiometrics.BiometricsType;
            BiometricsTypeAsString = authenticationWithBiometrics.BiometricsTypeAsString;
            IsBiometricsSupported = authenticationWithBiometrics.IsSupported;
        }

        /// <summary>
        /// Gets the number of invalid pin attempts.
        /// </summary>
        public int InvalidPinAttemptsCounter
        {
            get
            {
                // The success flag of TryGetValue is ignored; the out value is returned as it is.
                HardwareValueStorage.TryGetValue("InvalidPinAttemptsCounter", AppSettings.KeyChainPassword, out int result, SecurityAccessType.WhenUnlocked, false);
                return result;
            }
        }

        /// <summary>
        /// Biometric login needs all three: device support, the user's choice, and an activity
        /// stamp that has not expired.
        /// </summary>
        public bool IsLoginWithBiometricsAvailable =>
            IsBiometricsSupported
            && IsBiometricsUseWanted
            && !IsTouchIDSecuredDatabaseKeyExpired;

        /// <summary>
        /// Gets a value indicating whether this instance is authenticated.
        /// </summary>
        public bool IsAuthenticated { get; private set; }

        /// <summary>
        /// Gets the supported biometrics type.
        /// </summary>
        public bool IsBiometricsSupported { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether FingerprintUseWanted.
        /// </summary>
        public bool IsBiometricsUseWanted
        {
            get
            {
                HardwareValueStorage.TryGetValue("FingerprintUseWanted", AppSettings.KeyChainPassword, out bool result, SecurityAccessType.WhenUnlocked, false);
                return result;
            }

            set
            {
                // Changing the preference in either direction deletes the stored biometric key and
                // both timestamps. After switching it on, the key must be stored again, which
                // RegisterPin and VerifyPincodeByPincodeServer do.
                HardwareValueStorage.SetValue("FingerprintUseWanted", AppSettings.KeyChainPassword, value, SecurityAccessType.WhenUnlocked, false);
                ResetKeysForTouchID();
            }
        }

        /// <summary>
        /// Gets a value indicating whether the key used in this class to hash database key is expired.
        /// TouchIDSecuredDatabaseKeyExpired is always calculated even when fingerprint use is not wanted.
        /// This way no check is needed when gathering this property in e.g. AppSecurity.Authenticate()
        /// </summary>
        public bool IsTouchIDSecuredDatabaseKeyExpired
        {
            get
            {
                // With no stored activity stamp, the key counts as expired.
                if (HardwareValueStorage.TryGetValue("LastAuthenticatedAppActivity", AppSettings.KeyChainPassword, out DateTime lastAuthenticatedAppActivity, SecurityAccessType.WhenUnlocked, false))
                {
                    // A setting of -1 turns expiry off completely.
                    if (AppSettings.ForcePincodeLoginAfterHoursInactivity == -1)
                    {
                        return false;
                    }

                    // Example with a 4-hour setting and last activity at 10:00: at 13:00 both
                    // checks hold and the key is not expired; at 14:30 it is. A stamp in the
                    // future, for example after the clock was changed, also counts as expired.
                    if (lastAuthenticatedAppActivity >= DateTime.Now.AddHours(-AppSettings.ForcePincodeLoginAfterHoursInactivity)
                        && DateTime.Now >= lastAuthenticatedAppActivity)
                    {
                        return false;
                    }
                }

                return true;
            }
        }

        public byte[] TouchIDSecuredDatabaseKey
        {
            get
            {
                if (IsBiometricsUseWanted && !IsTouchIDSecuredDatabaseKeyExpired)
                {
                    try
                    {
                        // The key and its timestamp use the device-only access type with no
                        // password. Both values must be present for the key to be returned.
                        if (HardwareValueStorage.TryGetValue("TouchIDSecuredDatabaseKey", null, out byte[] value, SecurityAccessType.AccessibleWhenPasscodeSetThisDeviceOnly, false)
                            && HardwareValueStorage.TryGetValue("TouchIDSecuredLastAuthenticatedAppActivity", null, out DateTime touchIDSecuredLastAuthenticatedAppActivity, SecurityAccessType.AccessibleWhenPasscodeSetThisDeviceOnly, false))
                        {
                            if (AppSettings.ForcePincodeLoginAfterHoursInactivity == -1)
                            {
                                return value;
                            }

                            // This repeats the expiry check against the device-only timestamp, but
                            // with strict comparisons, so a stamp exactly at the window edge is
                            // rejected here.
                            if (DateTime.Now.AddHours(-AppSettings.ForcePincodeLoginAfterHoursInactivity) < touchIDSecuredLastAuthenticatedAppActivity && touchIDSecuredLastAuthenticatedAppActivity < DateTime.Now)
                            {
                                return value;
                            }

                            // An expired key is logged and the getter falls through to return
                            // null.
                            Analytics.TrackEvent("Authenticatie", "TouchID", "Verlopen");
                        }
                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        // The finally block runs on every read that gets past the guard, including
                        // the reads that return the key.
                        HardwareValueStorage.ResetAutoLoginBiometricUnlockTimer();
                    }
                }

                return null;
            }

            set
            {
                try
                {
                    // Writing the key also refreshes both activity stamps. That refresh only
                    // happens when biometrics are supported and wanted and IsAuthenticated is
                    // true.
                    HardwareValueStorage.SetValue("TouchIDSecuredDatabaseKey", null, value, SecurityAccessType.AccessibleWhenPasscodeSetThisDeviceOnly, false);
                    SetTouchIdDatabaseKeyExpiresWithinFourHours();
                }
                catch
                {
                    // If any write fails, the key and the stamps are removed together, so a
                    // half-written set is not left behind.
                    ResetKeysForTouchID();
                }
            }
        }

        public BiometricsTypeEnum BiometricsType { get; private set; }

        public string BiometricsTypeAsString { get; private set; }

        /// <summary>
        /// Registers the pincode.
        /// </summary>
        /// <param name="pincode">The pincode.</param>
        /// <param name="isFingerprintUseWanted">Fingerprint use wanted.</param>
        /// <returns>True if pincode formal validation succeeds else false.</returns>
        /// <exception cref="InvalidOperationException">Pincode is al ingesteld</exception>
        public async Task<bool> RegisterPin(byte[] pincode, bool isFingerprintUseWanted)
        {
            // Everything is wiped first, including PinServer deregistration. That deregistration
            // happens only when PinServer is initialized and registered.
            await ResetAllKeysAndData();

            if (PinServer.IsRegistered)
            {
                // This throws only if PinServer still reports being registered after the reset
                // above.
                throw new InvalidOperationException("Er is al een pincode ingesteld");
            }

            // The server receives the hash from ComputeHash, never the raw PIN; the second
            // argument is an empty string.
            var result = await PinServer.RegisterPincodeAsync(ComputeHash(ref pincode), "");

            // Clean up pincode
            var rng = new Random();
            // The caller's array is overwritten with random bytes, so callers must not reuse the
            // pincode buffer after this call.
            rng.NextBytes(pincode);

            if (result.PincodeResultStatus != PincodeResultStatus.PincodeSuccess)
            {
                // On failure nothing new is stored, but the earlier reset has already removed the
                // old keys.
                return false;
            }

            // Must be set before IsBiometricsUseWanted and TouchIDSecuredDatabaseKey below, or the
            // activity stamps are not written. It is only set when the result status is Success.
            IsAuthenticated = true;

            // Now store the returned encryption key locally
            LocalStorage.FileEncryptionKey = result.DatabaseEncryptionKey.ToArray();

            if (IsBiometricsSupported)
            {
                // This setter clears the biometric values; the next line stores the key again with
                // fresh stamps.
                IsBiometricsUseWanted = isFingerprintUseWanted;

                if (IsBiometricsUseWanted)
                {
                    TouchIDSecuredDatabaseKey = result.DatabaseEncryptionKey;
                }
            }

            // Write a pincode check file
            EncryptLocalFile(result.DatabaseEncryptionKey);

            // The status was already checked above, before any key or check file was written.
            return true;
        }

        /// <summary>
        /// Both timestamps get the same moment. The keychain copy is what
        /// IsTouchIDSecuredDatabaseKeyExpired reads, and the device-only copy is what the
        /// TouchIDSecuredDatabaseKey getter reads. ServerPinSecurity also calls this when the app
        /// goes to the background.
        /// </summary>
        public void SetTouchIdDatabaseKeyExpiresWithinFourHours()
        {
            // Set expiration date for Touch ID database data access and if fingerprint usage is wanted by the customer
            if (IsBiometricsSupported && IsBiometricsUseWanted && IsAuthenticated)
            {
                var now = DateTime.Now;
                HardwareValueStorage.SetValue("LastAuthenticatedAppActivity", AppSettings.KeyChainPassword, now, SecurityAccessType.WhenUnlocked, false);
                HardwareValueStorage.SetValue("TouchIDSecuredLastAuthenticatedAppActivity", null, now, SecurityAccessType.AccessibleWhenPasscodeSetThisDeviceOnly, false);
            }
        }

        /// <summary>
        /// Logins with pincode.
        /// </summary>
        /// <param name="pincode">The pincode.</param>
        /// <returns>Gives a tuple including error message when unsuccessfull</returns>
        public async Task<Tuple<bool, string>> LoginWithPincode(byte[] pincode)
        {
            // Hash locally entered pincode
            var hashedPin = ComputeHash(ref pincode);

            // Validate pincode on backend site
            var loginResult = await VerifyPincodeByPincodeServer(hashedPin);
            var serverResult = string.Empty;

            if (!loginResult)
            {
                IncrementInvalidPinAttemptsCounter();

                // Example with WipeDataAfterInvalidPinAttempts 5: a 4th wrong PIN leaves 1 and
                // sets the PI014 warning; a 5th leaves 0 and throws.
                var pinAttemptsRemaining = AppSettings.WipeDataAfterInvalidPinAttempts - InvalidPinAttemptsCounter;

                if (pinAttemptsRemaining <= 0)
                {
                    // The exception goes to the caller, and the counter stays at its raised value.
                    throw new TooManyInvalidPinAttemptsException();
                }

                if (pinAttemptsRemaining == 1)
                {
                    serverResult = Resources.Resources.PI014;
                }
            }
            else
            {
                // A successful verify has already set IsAuthenticated, which
                // ResetInvalidPinAttemptsCounter requires before it writes.
                ResetInvalidPinAttemptsCounter();
                serverResult = "Uw pincode is geaccepteerd.";
            }

            return new Tuple<bool, string>(loginResult, serverResult);
        }

        /// <summary>
        /// Logins with biometrics.
        /// </summary>
        /// <returns>True if login with biometrics is succesful else false</returns>
        public bool LoginWithBiometrics()
        {
            var success = false;

            if (CanOpenSqliteDatabaseWithFingerprint())
            {
                // IsAuthenticated is set before resetting the counter, because the reset does
                // nothing while unauthenticated.
                IsAuthenticated = true;
                success = true;
                ResetInvalidPinAttemptsCounter();
            }

            return success;
        }

        private bool CanOpenSqliteDatabaseWithFingerprint()
        {
            if (IsBiometricsSupported)
            {
                if (IsBiometricsUseWanted)
                {
                    // This is null when biometrics are not wanted, the key is missing or expired,
                    // or reading it fails.
                    var encryptionKey = TouchIDSecuredDatabaseKey;

                    if (encryptionKey != null)
                    {
                        // The file key is set before the check below, so it stays set even if the
                        // decryption test then fails.
                        LocalStorage.FileEncryptionKey = encryptionKey;

                        // Once already authenticated, the decryption test is skipped; on a first
                        // login the key must decrypt PinTest.txt.
                        if (IsAuthenticated)
                        {
                            return true;
                        }

                        return CanDecryptLocalFile(encryptionKey);
                    }
                }
            }

            return false;
        }

        private void ResetKeysForTouchID()
        {
            // The key is removed together with both timestamps; FingerprintUseWanted is left
            // untouched.
            HardwareValueStorage.RemoveValue("TouchIDSecuredDatabaseKey");
            HardwareValueStorage.RemoveValue("LastAuthenticatedAppActivity");
            HardwareValueStorage.RemoveValue("TouchIDSecuredLastAuthenticatedAppActivity");
        }

        private void ResetInvalidPinAttemptsCounter()
        {
            // Nothing is written unless the user is authenticated and the counter is above zero.
            if (IsAuthenticated && this.InvalidPinAttemptsCounter > 0)
            {
                HardwareValueStorage.SetValue("InvalidPinAttemptsCounter", AppSettings.KeyChainPassword, 0, SecurityAccessType.WhenUnlocked, false);
            }
        }

        private void IncrementInvalidPinAttemptsCounter()
        {
            // The counter is read, increased and written back.
            var invalidPinAttemptsCounter = this.InvalidPinAttemptsCounter + 1;
            HardwareValueStorage.SetValue("InvalidPinAttemptsCounter", AppSettings.KeyChainPassword, invalidPinAttemptsCounter, SecurityAccessType.WhenUnlocked, false);
        }

        /// <summary>
        /// The input is the PIN bytes followed by the public key bytes, hashed with SHA-256. For
        /// example, a 5-byte PIN and an n-byte key give a buffer of 5 + n bytes. The same key has
        /// to be used at registration and at login for the hashes to match.
        /// </summary>
        private byte[] ComputeHash(ref byte[] buffer)
        {
            var pub = _authenticationService.GetPublicKey(true);
            var buff = new byte[buffer.Length + pub.Length];

            for (var i = 0; i < buffer.Length; i++)
            {
                buff[i] = buffer[i];
            }

            for (var i = 0; i < pub.Length; i++)
            {
                buff[buffer.Length + i] = pub[i];
            }

            var sha = _sHA256Hasher.ComputeHash(ref buff);

            return sha;
        }

        private async Task<bool> VerifyPincodeByPincodeServer(byte[] hashedPin)
        {
            var pincodeResult = await PinServer.VerifyPincodeAsync(hashedPin);

            // Success needs a non-null result, a success status and non-empty RandomValueData.
            if (pincodeResult != null)
            {
                if (pincodeResult.PincodeResultStatus == PincodeResultStatus.PincodeSuccess)
                {
                    // The file key is set as soon as the status is success, even if the
                    // RandomValueData check below then returns false.
                    LocalStorage.FileEncryptionKey = pincodeResult.DatabaseEncryptionKey;

                    if (pincodeResult.LoginResponse.RandomValueData.Length > 0)
                    {
                        // firstAuthentication is captured before IsAuthenticated is set to true;
                        // the return value depends on it.
                        var firstAuthentication = !IsAuthenticated;
                        IsAuthenticated = true;

                        if (IsBiometricsSupported && IsBiometricsUseWanted)
                        {
                            // Set fingerprint encryption key
                            TouchIDSecuredDatabaseKey = pincodeResult.DatabaseEncryptionKey;
                        }

                        // On a first login the key must also decrypt PinTest.txt. On later logins
                        // in the same session, a server success is enough.
                        return !firstAuthentication || this.CanDecryptLocalFile(pincodeResult.DatabaseEncryptionKey);
                    }
                }
            }

            return false;
        }

        private async Task ResetAllKeysAndData()
        {
            // Deregister when registered on PinServer and connected
            if (PinServer.IsInitialized && PinServer.IsRegistered)
            {
                await PinServer.DeregisterAsync();
            }

            HardwareValueStorage.RemoveValue("FingerprintUseWanted");
            HardwareValueStorage.RemoveValue("InvalidPinAttemptsCounter");
            // The database key stored at AppSettings.DbKeyLocation is removed as well.
            HardwareValueStorage.RemoveValue(AppSettings.DbKeyLocation);
            ResetKeysForTouchID();
        }

        private void EncryptLocalFile(byte[] encryptionKey)
        {
            // An empty string is encrypted with the server key; CanDecryptLocalFile later tests a
            // key by decrypting this file.
            LocalStorage.WriteEncrypted("PinTest.txt", string.Empty, encryptionKey);
        }

        private bool CanDecryptLocalFile(byte[] encryptionKey)
        {
            try
            {
                // Only an exact empty string passes. A wrong key either throws or yields other
                // text, and both cases give false.
                if (LocalStorage.ReadEncrypted("PinTest.txt", encryptionKey) == string.Empty)
                {
                    return true;
                }
            }
            catch
            {
            }

            return false;
        }
    }
}
