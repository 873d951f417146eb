/*
 * Password-based AES encryption of strings. A 32-byte key is derived from the password with PBKDF2
 * (Rfc2898DeriveBytes) over a fixed salt, and each encryption draws a fresh random IV. PwdEncrypt
 * emits Base64 of a one-byte IV length, the IV, and then the ciphertext. PwdDecrypt reads that
 * layout back with the same key derivation, so both sides must use the same password and iteration
 * count.
 */
using System;
using System.IO;
using System.Security;
using System.Security.Cryptography;
using System.Text;

namespace BraroNix.Internal
{
    internal static class InternalEncrypt
    {
        private static readonly byte[] PwdSalt = Encoding.UTF8.GetBytes("SALT_PLACEHOLDER");

        internal static string PwdEncrypt(string password, string data)
        {
            using (var aesProvider = new RijndaelManaged())
            {
                aesProvider.GenerateKey();
                aesProvider.Key = PwdKey(password);
                aesProvider.GenerateIV();
                using (var memoryStream = new MemoryStream())
                {
                    // The length prefix lets PwdDecrypt size its IV buffer; with RijndaelManaged's
                    // default 128-bit block it is 16. For "hello", the 5 UTF-8 bytes pad to one
                    // 16-byte block, giving 1 + 16 + 16 = 33 bytes, or 44 Base64 characters.
                    memoryStream.WriteByte((byte)aesProvider.IV.Length);
                    memoryStream.Write(aesProvider.IV, 0, aesProvider.IV.Length);
                    // Null or empty data throws ArgumentNullException from EncryptStringToBytes.
                    var clearBytes = EncryptStringToBytes(data, aesProvider.Key, aesProvider.IV);
                    memoryStream.Write(clearBytes, 0, clearBytes.Length);
                    return Convert.ToBase64String(memoryStream.ToArray());
                }
            }
        }

        /// <summary>
        /// Attempt to decrypt a given string.
        /// </summary>
        /// <param name="password">Password.</param>
        /// <param name="data">Data.</param>
        /// <param name="iterations">The amount of PBKDF2 derivation iterations, should only be used if you're migrating from an older version.</param>
        /// <returns>Decrypted string data.</returns>
        /// <exception cref="SecurityException"></exception>
        internal static string PwdDecrypt(string password, string data, int? iterations = default)
        {
            using (var aesProvider = new RijndaelManaged())
            {
                // A null iterations uses PwdKey's default of 10000; any other count must match the
                // one the data was encrypted with, or decryption fails.
                if (iterations != default)
                {
                    aesProvider.Key = PwdKey(password, iterations.Value);
                }
                else
                {
                    aesProvider.Key = PwdKey(password);
                }

                // Malformed Base64 throws FormatException here, outside the try below, so it is
                // not turned into a SecurityException.
                using (var memoryStream = new MemoryStream(Convert.FromBase64String(data)))
                {
                    var ivLength = memoryStream.ReadByte();
                    var iv = new byte[ivLength];
                    memoryStream.Read(iv, 0, ivLength);
                    aesProvider.IV = iv;
                    var decryptor = aesProvider.CreateDecryptor(aesProvider.Key, aesProvider.IV);
                    using (var streamReader = new StreamReader(new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read), Encoding.UTF8))
                    {
                        try
                        {
                            // Decryption runs as the reader pulls from the CryptoStream, so a
                            // wrong key usually surfaces here as a padding error and is rethrown
                            // as SecurityException.
                            return streamReader.ReadToEnd();
                        }
                        catch (Exception)
                        {
                            throw new SecurityException("Invalid password or invalid data");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Create the Key to be used in the internal Encryption class
        /// </summary>
        /// <param name="password">The password to base the key on</param>
        /// <param name="iterations">Amount of PBKDF2 derivation iterations, default is 10.000 and should not be adjusted unless you know what you're doing</param>
        /// <returns></returns>
        private static byte[] PwdKey(string password, int iterations = 10000)
        {
            byte[] key;
            // Because the salt is fixed, the same password and iteration count always yield the
            // same key; 32 bytes gives a 256-bit AES key.
            using (Rfc2898DeriveBytes rfc = new Rfc2898DeriveBytes(password, PwdSalt, iterations))
            {
                key = rfc.GetBytes(32);
            }
            return key;
        }

        private static byte[] EncryptStringToBytes(string plainText, byte[] Key, byte[] IV)
        {
            if (plainText == null || plainText.Length <= 0)
                throw new ArgumentNullException("plainText");
            if (Key == null || Key.Length == 0)
                throw new ArgumentNullException("Key");
            if (IV == null || IV.Length == 0)
                throw new ArgumentNullException("IV");
            byte[] encrypted;

            using (var rijAlg = new RijndaelManaged())
            {
                rijAlg.Key = Key;
                rijAlg.IV = IV;
                var encryptor = rijAlg.CreateEncryptor(rijAlg.Key, rijAlg.IV);
                using (var msEncrypt = new MemoryStream())
                {
                    // The writer and CryptoStream must be disposed before ToArray, because
                    // disposal flushes the text and writes the final padded block; reading
                    // msEncrypt earlier would miss it.
                    using (var csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                        using (var swEncrypt = new StreamWriter(csEncrypt))
                        {
                            swEncrypt.Write(plainText);
                        }
                    encrypted = msEncrypt.ToArray();
                }
            }

            return encrypted;
        }
    }
}
