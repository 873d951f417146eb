using System;

namespace BraroNix.Security
{
    /// <summary>
    /// A constant kept as two byte arrays instead of plain text. Its text form is the upper-case hex of the
    /// data bytes, a stable token that does not reveal the value.
    /// </summary>
    public class ObfuscatedConst
    {
        readonly byte[] _key;
        readonly byte[] _data;

        public ObfuscatedConst(byte[] key, byte[] data)
        {
            _key = key;
            _data = data;
        }

        public override string ToString() => Convert.ToHexString(_data);

        public static implicit operator string(ObfuscatedConst value) => value?.ToString();
    }
}
