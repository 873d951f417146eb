/*
 * Creates a per-request AES key as the SHA-256 hash of random bytes, so the server can rebuild the
 * key from the RSA-wrapped bytes.
 */
using System.Security.Cryptography;

namespace BraroNix.PinServer
{
    internal class TransportLayerKey
    {
        // AES 256 Key = 32
        internal byte[] Key { get; set; }

        // AES 256 Key with random bytes = 32
        internal byte[] RandomBytes { get; set; }

        /// <summary>
        /// Key is always 32 bytes whatever randomBytesLength is, which gives AES-256; RandomBytes
        /// keeps the requested length.
        /// </summary>
        internal static TransportLayerKey Generate(int randomBytesLength = 32)
        {
            byte[] randomBytes;
            using (var rng = new RNGCryptoServiceProvider())
            {
                randomBytes = new byte[randomBytesLength];
                rng.GetBytes(randomBytes);
            }

            byte[] hash;
            using (var hasher = new SHA256Managed())
            {
                hash = hasher.ComputeHash(randomBytes);
            }

            return new TransportLayerKey
            {
                Key = hash,
                RandomBytes = randomBytes
            };
        }
    }
}
