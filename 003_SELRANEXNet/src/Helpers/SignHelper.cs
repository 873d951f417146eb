/*
 * Computes a SHA-512 digest with BouncyCastle, returning the 64-byte hash, or null when anything
 * throws, such as with null input.
 */
using Org.BouncyCastle.Crypto.Digests;
using System;

namespace SELRANEX.Net.Helpers
{
    public static class SignHelper
    {
        public static byte[] CalculateHash(byte[] data)
        {
            try
            {
                var digest = new Sha512Digest();
                var resBuf = new byte[digest.GetDigestSize()];
                digest.BlockUpdate(data, 0, data.Length);
                digest.DoFinal(resBuf, 0);
                return resBuf;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
