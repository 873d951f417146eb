using System;
using System.Security.Cryptography;
using System.Text;

namespace SELRANEX.Net.Services.Security
{
    public static class HashingService
    {
        /// <summary>
        /// The SHA-256 of the UTF-8 text as lower-case hex, usable as a file name.
        /// </summary>
        public static string ComputeSha256Hash(string rawData)
        {
            using (var sha256 = SHA256.Create())
            {
                var bytes = sha256.ComputeHash(Encoding.UTF8.GetBytes(rawData));
                return Convert.ToHexString(bytes).ToLowerInvariant();
            }
        }
    }
}
