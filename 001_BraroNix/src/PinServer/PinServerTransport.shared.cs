/*
 * Builds and opens the hybrid-encrypted envelopes exchanged with the PIN server. EncryptData
 * AES-encrypts the payload under a TransportLayerKey's key and RSA-OAEP-encrypts that key's random
 * bytes with the server's public key, returning both in a DataContainer. DecryptData reverses only
 * the AES part, for replies encrypted under a transport key the caller kept, and expects the
 * IV-prefixed layout that AesEncrypt writes.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using System.Security.Cryptography;

namespace BraroNix.PinServer
{
    internal class DataContainer
    {
        /// <summary>
        /// "d" and "r" are the JSON names on the wire; renaming the C# properties leaves the
        /// payload unchanged, but changing these names does not.
        /// </summary>
        [JsonProperty(PropertyName = "d")]
        internal byte[] Data { get; set; }

        [JsonProperty(PropertyName = "r")]
        internal byte[] Random { get; set; }

        internal DataContainer() { }

        internal DataContainer(byte[] data, byte[] random)
        {
            this.Data = data;
            this.Random = random;
        }
    }

    internal static class PinServerTransport
    {
        const int _keySize = 128;
        const int _keySizeRSA = 3072;

        internal static DataContainer EncryptData(byte[] data, string publickey, TransportLayerKey aesKey = null)
        {
            if (data == null)
            {
                throw new ArgumentNullException(nameof(data));
            }
            if (publickey == null)
            {
                throw new ArgumentNullException(nameof(publickey));
            }
            // A key is generated when none is given, so a caller that must decrypt the reply has
            // to pass its own.
            aesKey = aesKey ?? TransportLayerKey.Generate();
            byte[] encryptedPart;

            // The key size matters only until FromXmlString loads the server's public key;
            // PersistKeyInCsp set to false keeps the key out of a stored key container.
            using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(_keySizeRSA))
            {
                rsa.PersistKeyInCsp = false;
                rsa.FromXmlString(publickey); //initialize the client to the known RSA Public Key
                encryptedPart = rsa.Encrypt(aesKey.RandomBytes, true); //7.	for sensitive data client encrypts RandomValue1 = R[AS,CS,MK]Pub(DT) with RandomValue
            }

            return new DataContainer(AesEncrypt(data, aesKey.Key), encryptedPart);
        }

        internal static byte[] DecryptData(byte[] key, byte[] value)
        {
            if (key == null)
            {
                throw new ArgumentNullException(nameof(key));
            }
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }

            byte[] returnData;
            int decryptedByteCount = 0;
            // The first 16 bytes are the IV; a value shorter than 16 bytes throws here, outside
            // the try below.
            var ivData = new byte[16];
            Array.Copy(value, ivData, 16);
            var cipherData = new byte[value.Length - 16];
            Array.Copy(value, 16, cipherData, 0, cipherData.Length);
            value = cipherData;

            using (var aesCrypt = new AesManaged())
            {
                aesCrypt.Mode = CipherMode.CBC;
                aesCrypt.Padding = PaddingMode.ISO10126;

                // Any failure during decryption, such as bad padding or a wrong key, returns an
                // empty array instead of throwing.
                try
                {
                    using (ICryptoTransform aesDecrypt = aesCrypt.CreateDecryptor(key, ivData))
                    {
                        using (MemoryStream msDecrypt = new MemoryStream(value))
                        {
                            using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, aesDecrypt, CryptoStreamMode.Read))
                            {
                                returnData = new byte[value.Length];
                                decryptedByteCount = csDecrypt.ReadAtLeast(returnData, returnData.Length, false);
                            }
                        }
                    }
                } catch (Exception)
                {
                    return new byte[0];
                }
                aesCrypt.Clear();
            }
            // Trims the buffer to the bytes read; if no bytes were read, the ciphertext-length
            // buffer is returned as is.
            if (decryptedByteCount > 0)
            {
                var result = new byte[decryptedByteCount];
                Array.Copy(returnData, result, decryptedByteCount);
                returnData = result;
            }

            return returnData;
        }

        static byte[] AesEncrypt(byte[] input, byte[] key)
        {
            byte[] encryptedBytes;

            using (AesManaged aes = new AesManaged())
            {
                // A fresh IV is made for each call and written in front of the ciphertext so
                // DecryptData can read it back; for example, 20 input bytes give 16 IV bytes plus
                // 32 ciphertext bytes.
                aes.GenerateIV();
                var iv = aes.IV;

                aes.Padding = PaddingMode.ISO10126;
                aes.Mode = CipherMode.CBC;

                using (ICryptoTransform encryptor = aes.CreateEncryptor(key, iv))
                {
                    using (MemoryStream ms = new MemoryStream())
                    {
                        //Add the IV at the beginning of the encrypted data
                        ms.Write(iv, 0, iv.Length);

                        using (CryptoStream cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write))
                        {
                            cs.Write(input, 0, input.Length);
                            // The final padded block must be flushed before ToArray, which runs
                            // while the CryptoStream is still open.
                            cs.FlushFinalBlock();

                            encryptedBytes = ms.ToArray();
                        }
                    }
                }
                aes.Clear();
            }

            return encryptedBytes;
        }
    }
}
