using System;

namespace SELRANEX.Net.Helpers
{
    public static class IntHelper
    {
        /// <summary>
        /// Converteert een int naar een Guid.
        /// </summary>
        /// <param name="value">De int die naar een guid geconverteerd moet worden.</param>
        /// <returns>Guid</returns>
        public static Guid ToGuid(this int value)
        {
            // The int's four bytes, in platform byte order, fill the start and the other twelve
            // stay zero. Distinct ints give distinct Guids.
            var bytes = new byte[16];
            BitConverter.GetBytes(value).CopyTo(bytes, 0);
            return new Guid(bytes);
        }
    }
}
