/*
 * Encrypts a secret with AES-CBC and later reverses it, with random masks from the server mixed
 * into both the key material and the data. Encrypt pads the UTF-8 secret and XORs it with a fresh
 * random mask that is first combined with the server's value mask. It then encrypts under a newly
 * generated AES key and stores the IV followed by the key in the registration's KeyData, masked by
 * a second random mask combined with the server's key mask. Decrypt takes the masked KeyData and a
 * key mask, unmasks it, splits it back into IV and key, decrypts, and removes the value mask.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using BraroNix.PinServer.Shared;
using BraroNix.Security;

namespace BraroNix.PinServer
{
    internal class CryptoAlgorithm: ICryptoAlgorithm
    {
        /// <summary>
        /// Used as the AES block size in bits, which gives a 16-byte IV, the IV length Decrypt
        /// reads from the start of the key data.
        /// </summary>
        const int _keySize = 128;

        public string Decrypt(byte[] randomBytesKey, byte[] bytesKey, byte[] randomBytesValue, byte[] value)
        {
            if (randomBytesKey == null)
            {
                throw new ArgumentNullException(nameof(randomBytesKey));
            }
            if (bytesKey == null)
            {
                throw new ArgumentNullException(nameof(bytesKey));
            }
            if (randomBytesValue == null)
            {
                throw new ArgumentNullException(nameof(randomBytesValue));
            }
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }
            // Works on a copy so the caller's stored KeyData stays masked; randomBytesKey must be
            // at least as long as bytesKey or ApplyXor throws.
            var xorKey = new byte[bytesKey.Length];

            // Take the combined key and apply the random
            Array.Copy(bytesKey, xorKey, xorKey.Length);
            xorKey.ApplyXor(randomBytesKey);

            var decryptedByteCount = 0;
            using (var aesCrypt = new AesManaged())
            {
                aesCrypt.Mode = CipherMode.CBC;
                aesCrypt.Padding = PaddingMode.ISO10126;
                // Default AesManaged sizes give a 32-byte key and a 16-byte IV, so the unmasked
                // data must hold at least 48 bytes: bytes 0–15 are the IV and bytes 16–47 are the
                // key, the layout Encrypt writes.
                var keyData = new byte[aesCrypt.Key.Length];
                var iv = new byte[aesCrypt.IV.Length];

                // Copy the IV and KeyData from the saved data
                Array.Copy(xorKey, iv, iv.Length);
                Array.Copy(xorKey, iv.Length, keyData, 0, keyData.Length);

                using (ICryptoTransform aesDecrypt = aesCrypt.CreateDecryptor(keyData, iv))
                {
                    using (MemoryStream msDecrypt = new MemoryStream(value))
                    {
                        using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, aesDecrypt, CryptoStreamMode.Read))
                        {
                            // Once padding is stripped the plaintext is never longer than the
                            // ciphertext, so a buffer of the ciphertext length is enough;
                            // reassigning value leaves the caller's array untouched.
                            value = new byte[value.Length];
                            // Reads until the stream ends, since one Read may return only part of
                            // the plaintext.
                            decryptedByteCount = csDecrypt.ReadAtLeast(value, value.Length, false);
                        }
                    }
                }
                aesCrypt.Clear();
            }
            // Trims the buffer to the bytes actually read; if nothing was read, the full-length
            // zeroed buffer is kept.
            if (decryptedByteCount > 0)
            {
                var result = new byte[decryptedByteCount];
                Array.Copy(value, result, decryptedByteCount);
                value = result;
            }

            // Removes the value mask applied in Encrypt and then strips its padding before UTF-8
            // decoding; randomBytesValue must be at least as long as the plaintext.
            value.ApplyXor(randomBytesValue);
            return System.Text.Encoding.UTF8.GetString(Security.Encoding.DecodeByteArrayWithPadding(value));
        }

        public CryptoParts Encrypt(string secret, RegistrationData registration, byte[] serverRandomKey, byte[] serverRandomValue)
        {
            if (secret == null)
            {
                throw new ArgumentNullException(nameof(secret));
            }
            if (registration == null)
            {
                throw new ArgumentNullException(nameof(registration));
            }
            if (serverRandomKey == null)
            {
                throw new ArgumentNullException(nameof(serverRandomKey));
            }
            if (serverRandomValue == null)
            {
                throw new ArgumentNullException(nameof(serverRandomValue));
            }

            var secretBytes = System.Text.Encoding.UTF8.GetBytes(secret);
            // The padding target is the server value-mask length; if the padded secret ends up
            // longer than serverRandomValue, the ApplyXor below throws.
            secretBytes = Security.Encoding.EncodeByteArrayWithPadding(secretBytes, serverRandomValue.Length);
            var randomValue = new byte[secretBytes.Length];
            using (var rng = new RNGCryptoServiceProvider())
            {
                rng.GetBytes(randomValue);
            }

            // The client random is folded into the server mask in place, and this combined mask is
            // what gets returned as RandomValueBytes.
            randomValue.ApplyXor(serverRandomValue);
            // ApplyXor mutates and returns its first argument, so saltedData is the secretBytes
            // array itself, now masked.
            var saltedData = secretBytes.ApplyXor(randomValue);

            byte[] encodedBytes = null;
            byte[] keyCopy = null;

            using (var aesCrypt = new AesManaged())
            {
                aesCrypt.Mode = CipherMode.CBC;
                aesCrypt.BlockSize = _keySize;
                aesCrypt.GenerateIV();
                aesCrypt.GenerateKey();
                // KeyData holds the IV followed by the key, for example 16 + 32 = 48 bytes with
                // the default 256-bit key; Decrypt and VerifyPincodeAsync read it back in that
                // layout.
                registration.KeyData = new byte[aesCrypt.Key.Length + aesCrypt.IV.Length];

                // Keeps an unmasked copy of the key for the caller before the AesManaged instance
                // is disposed.
                keyCopy = new byte[aesCrypt.Key.Length];
                Array.Copy(aesCrypt.Key, keyCopy, keyCopy.Length);
                Array.Copy(aesCrypt.IV, registration.KeyData, aesCrypt.IV.Length);
                Array.Copy(aesCrypt.Key, 0, registration.KeyData, aesCrypt.IV.Length, aesCrypt.Key.Length);

                // No IV is written in front of the ciphertext; the IV travels only inside KeyData.
                using (ICryptoTransform encryptor = aesCrypt.CreateEncryptor())
                {
                    using (var ms = new MemoryStream())
                    {
                        using (var cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write))
                        {
                            cs.Write(saltedData, 0, saltedData.Length);
                        }

                        encodedBytes = ms.ToArray();
                    }
                }
            }

            // A second random mask the size of KeyData; serverRandomKey must be at least that long
            // (48 bytes by default) or ApplyXor throws.
            var randomKey = new byte[registration.KeyData.Length];

            using (var rng = new RNGCryptoServiceProvider())
            {
                rng.GetBytes(randomKey);
            }

            randomKey.ApplyXor(serverRandomKey);

            var saltedKeyData = registration.KeyData.ApplyXor(randomKey);

            // Only the masked key data stays in the registration, so unmasking it later needs the
            // combined randomKey.
            registration.KeyData = saltedKeyData;

            return new CryptoParts
            {
                RandomKeyBytes = randomKey,
                RandomValueBytes = randomValue,
                ValueData = encodedBytes,
                KeyData = keyCopy
            };
        }
    }

    /// <summary>
    /// Output of Encrypt: the two combined masks sent to the server, the ciphertext, and a copy of
    /// the plain AES key.
    /// </summary>
    internal class CryptoParts
    {
        public byte[] RandomValueBytes { get; set; }

        public byte[] RandomKeyBytes { get; set; }

        public byte[] ValueData { get; set; }

        public byte[] KeyData { get; set; }
    }
}
