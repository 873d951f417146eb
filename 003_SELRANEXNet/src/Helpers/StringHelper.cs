/*
 * Extensions for encoding, hashing, masking and display formatting of strings and bytes, including
 * yes/no and on/off labels and euro amounts taken from resources.
 */
using SELRANEX.Net.Resources;
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace SELRANEX.Net.Helpers
{
    public static class StringHelper
    {
        public static byte[] GetBytes(this string str) => Encoding.UTF8.GetBytes(str);

        /// <summary>
        /// UTF-8 encodes, then returns the 32-byte SHA-256 hash.
        /// </summary>
        public static byte[] Hash(this string str)
        {
            using (var sha256 = SHA256.Create())
            {
                return sha256.ComputeHash(Encoding.UTF8.GetBytes(str));
            }
        }

        public static string ToBase16(this byte[] ba)
        {
            if (ba == null)
            {
                return string.Empty;
            }

            // Example: {0xAB, 0x01} becomes "AB-01", then "ab01".
            return BitConverter.ToString(ba).Replace("-", string.Empty).ToLower();
        }

        public static string ToBase64(this byte[] ba)
        {
            if (ba == null)
            {
                return string.Empty;
            }

            return Convert.ToBase64String(ba);
        }

        public static string FirstCharToUpper(this string input)
        {
            if (input == null)
            {
                throw new ArgumentNullException(nameof(input));
            }

            if (input == "")
            {
                throw new ArgumentException($"{nameof(input)} cannot be empty", nameof(input));
            }

            // Only the first character is upper-cased, using the current culture; the rest stays
            // unchanged.
            return input.First().ToString().ToUpper() + input.Substring(1);
        }

        /// <summary>
        /// Keeps the last three characters visible: "123456789" becomes "******789"; input shorter
        /// than three characters throws.
        /// </summary>
        public static string StarredBSN(this string bsn) => $"{new string('*', bsn.Length - 3)}{bsn.Substring(bsn.Length - 3, 3)}";

        public static string CamelCaseToSentenceCase(this string input)
        {
            // A space is inserted only between a lowercase letter and the uppercase letter after
            // it: "DagOpvang" becomes "Dag Opvang", then "Dag opvang"; runs of capitals are not
            // split.
            var regex = Regex.Replace(input, "([a-z])([A-Z])", "$1 $2");
            // Empty input is returned as is; null throws in Regex.Replace.
            if (regex.Length < 1)
            {
                return regex;
            }

            var lowerCase = regex.ToLower();
            return lowerCase[0].ToString().ToUpper() + lowerCase.Substring(1);
        }

        public static string ToNameCase(this string input)
        {
            try
            {
                // A single letter standing alone before whitespace, at the start or between
                // spaces, gets a period: "j van dijk" becomes "j. van dijk".
                var intermediate = Regex.Replace(input.ToLowerInvariant(), @"((^[a-z](?=\s)))|((?<=\s)[a-z](?=\s))(?!\.)", match =>
                {
                    var value = string.Empty;
                    foreach (var character in match.Value.ToCharArray())
                    {
                        value += $"{character}.";
                    }
                    return value;
                });

                // Upper-cases any letter at the start or after whitespace, a hyphen or a period,
                // giving "J. Van Dijk"; any exception, such as from null input, returns the input
                // unchanged.
                return Regex.Replace(intermediate, @"(?<=(^|\s|-|\.))[a-z]", match => match.Value.ToUpperInvariant());
            }
            catch (Exception)
            {
                return input;
            }
        }

        public static string ConvertToJaNee(this bool value) => value ? Resources.Resources.KN001 : Resources.Resources.KN002;

        /// <summary>
        /// Null yields an empty string rather than a no label.
        /// </summary>
        public static string ConvertToJaNee(this bool? value) => value.HasValue ? value.Value ? Resources.Resources.KN001 : Resources.Resources.KN002 : string.Empty;

        public static string BoolToUitAan(this bool value) => value ? Resources.Resources.LA249 : Resources.Resources.LA250;

        /// <summary>
        /// Whole euros without decimals; the decimal and double versions show two decimals.
        /// Grouping follows the current culture.
        /// </summary>
        public static string ToEuroString(this int value) => $"€{value:N0}";

        public static string ToEuroString(this decimal value) => $"€{value:N2}";
        
        public static string ToEuroString(this double value) => $"€{value:N2}";
    }
}
