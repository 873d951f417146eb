using System;

namespace BraroNix.Security
{
    /// <summary>
    /// Reversible padding to a fixed length: the data, one 0x80 marker byte, then zero bytes.
    /// </summary>
    public static class Encoding
    {
        /// <summary>
        /// Pads data to totalLength bytes, e.g. {1, 2} to 4 bytes gives {1, 2, 0x80, 0}. The data must be
        /// shorter than totalLength to leave room for the marker.
        /// </summary>
        public static byte[] EncodeByteArrayWithPadding(byte[] data, int totalLength)
        {
            if (data.Length >= totalLength)
            {
                throw new ArgumentException($"Data of {data.Length} bytes does not fit in {totalLength} padded bytes", nameof(data));
            }
            var padded = new byte[totalLength];
            Array.Copy(data, padded, data.Length);
            padded[data.Length] = 0x80;
            return padded;
        }

        /// <summary>
        /// Strips the trailing zero bytes and the marker before them.
        /// </summary>
        public static byte[] DecodeByteArrayWithPadding(byte[] padded)
        {
            var marker = Array.FindLastIndex(padded, b => b != 0);
            if (marker < 0 || padded[marker] != 0x80)
            {
                throw new ArgumentException("The data carries no padding marker", nameof(padded));
            }
            return padded.AsSpan(0, marker).ToArray();
        }
    }
}
