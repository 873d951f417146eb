/*
 * XORs one byte array into another in place.
 */
using System;

namespace BraroNix.PinServer
{
    internal static class XorHelper
    {
        /// <summary>
        /// Mutates and returns first; second may be longer and its extra bytes are ignored, so
        /// {0x0F} with {0xFF, 0x00} gives {0xF0}, while a shorter second throws.
        /// </summary>
        internal static byte[] ApplyXor(this byte[] first, byte[] second)
        {
            if (first == null)
            {
                throw new ArgumentNullException(nameof(first));
            }
            if (second == null)
            {
                throw new ArgumentNullException(nameof(second));
            }
            if (first.Length > second.Length)
            {
                throw new ArgumentException("Second array must be at least be the size as the first array");
            }

            for (int i = 0; i < first.Length; i++)
            {
                first[i] = (byte)(first[i] ^ second[i]);
            }

            return first;
        }
    }
}
