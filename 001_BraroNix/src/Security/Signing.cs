using System;
using System.Linq;
using Android.Security.Keystore;
using Java.Security;

namespace BraroNix.Security
{
    /// <summary>
    /// EC P-256 key pairs kept in the device's AndroidKeyStore under an alias; the private key never leaves it.
    /// </summary>
    public static class Signing
    {
        const string KeyStoreName = "AndroidKeyStore";

        /// <summary>
        /// Makes a new key pair for the alias, replacing any it had; false when the key store refuses.
        /// </summary>
        public static bool GenerateKeyPair(string alias)
        {
            try
            {
                var generator = KeyPairGenerator.GetInstance(KeyProperties.KeyAlgorithmEc, KeyStoreName);
                generator.Initialize(new KeyGenParameterSpec.Builder(alias, KeyStorePurpose.Sign).SetDigests(KeyProperties.DigestSha256).Build());
                generator.GenerateKeyPair();
                return true;
            }
            catch (Exception e)
            {
                Logging.Logging.InternalLog(Logging.LogLevel.Error, $"Generating key pair failed: {e.Message}");
                return false;
            }
        }

        /// <summary>
        /// The public key as the 65-byte uncompressed point 0x04‖X‖Y, or null when the alias has no key pair.
        /// </summary>
        public static byte[] ExportPublicKey(string alias)
        {
            var encoded = LoadKeyStore().GetCertificate(alias)?.PublicKey?.GetEncoded();
            // A P-256 SubjectPublicKeyInfo ends with the uncompressed point.
            return encoded?.Skip(encoded.Length - 65).ToArray();
        }

        /// <summary>
        /// ECDSA-SHA256 signature (DER) over the UTF-8 bytes of data; throws when the alias has no key pair.
        /// </summary>
        public static byte[] Sign(string alias, string data)
        {
            var entry = (KeyStore.PrivateKeyEntry)LoadKeyStore().GetEntry(alias, null);
            var signature = Signature.GetInstance("SHA256withECDSA");
            signature.InitSign(entry.PrivateKey);
            signature.Update(System.Text.Encoding.UTF8.GetBytes(data));
            return signature.Sign();
        }

        public static void RemoveKeyPair(string alias) => LoadKeyStore().DeleteEntry(alias);

        static KeyStore LoadKeyStore()
        {
            var keyStore = KeyStore.GetInstance(KeyStoreName);
            keyStore.Load(null);
            return keyStore;
        }
    }
}
