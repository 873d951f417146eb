using BraroNix.Internal;
using Newtonsoft.Json;

namespace BraroNix.Security
{
    /// <summary>
    /// When a stored value may be read.
    /// </summary>
    public enum SecurityAccessType
    {
        WhenUnlocked,
        AccessibleWhenPasscodeSetThisDeviceOnly,
        DisableUserAuthentication
    }

    /// <summary>
    /// Values kept on the device, in the internal database (itself keyed with the internal-storage password). A
    /// value given a password is stored as JSON encrypted with it; without one, as plain JSON.
    /// </summary>
    public static class HardwareValueStorage
    {
        /// <summary>
        /// How long a biometric unlock may be reused. Android keeps no such reuse window for these values:
        /// the app asks for biometrics itself.
        /// </summary>
        public static int AutologinBiometricUnlockWithinSeconds { get; set; }

        /// <summary>
        /// The access type and synchronizable flag are keychain (iOS) attributes; on Android every value stays
        /// on this device and is readable while the app runs.
        /// </summary>
        public static bool TryGetValue<T>(string key, string password, out T value, SecurityAccessType securityAccessType = SecurityAccessType.WhenUnlocked, bool synchronizable = false)
        {
            var item = BraroNix.InternalDatabase.GetItem<DbSecureValueStorage>(Id(key));
            value = item == null ? default : JsonConvert.DeserializeObject<T>(password == null ? item.Value : InternalEncrypt.PwdDecrypt(password, item.Value));
            return item != null;
        }

        public static void SetValue<T>(string key, string password, T value, SecurityAccessType securityAccessType = SecurityAccessType.WhenUnlocked, bool synchronizable = false)
        {
            var json = JsonConvert.SerializeObject(value);
            BraroNix.InternalDatabase.InsertOrReplace(new DbSecureValueStorage { Id = Id(key), Value = password == null ? json : InternalEncrypt.PwdEncrypt(password, json) });
        }

        public static void RemoveValue(string key) => BraroNix.InternalDatabase.Delete<DbSecureValueStorage>(Id(key));

        /// <summary>
        /// Android keeps no biometric reuse window to reset (see AutologinBiometricUnlockWithinSeconds).
        /// </summary>
        public static void ResetAutoLoginBiometricUnlockTimer()
        {
        }

        /// <summary>
        /// Keeps these values apart from the SecureValueStorage values in the same table.
        /// </summary>
        static string Id(string key) => "HardwareValueStorage." + key;
    }
}
