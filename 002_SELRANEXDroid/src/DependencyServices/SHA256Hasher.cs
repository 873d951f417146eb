/*
 * Computes SHA-256 hashes for the shared hashing service.
 */
using System.Security.Cryptography;

namespace SELRANEX.Droid.DependencyServices
{
    public class SHA256Hasher : SELRANEX.Net.DependencyServices.ISHA256Hasher
    {
        /// <summary>
        /// A new hasher is created and disposed on each call. The ref buffer is read but never
        /// reassigned.
        /// </summary>
        public byte[] ComputeHash(ref byte[] buffer)
        {
            using (SHA256 sha256 = new SHA256Managed())
            {
              return sha256.ComputeHash(buffer);               
            }
        }

    }
}
