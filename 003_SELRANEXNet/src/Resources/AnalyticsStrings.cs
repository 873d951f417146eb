/*
 * Holds constant strings that serve as analytics parameter names and values, such as Aan and Uit
 * for on/off states. A few of them, like "aantal-kinderen", are lowercase and hyphenated rather
 * than matching their field name.
 */
using System.Security.Cryptography;

namespace SELRANEX.Net.Resources
{
    public static class AnalyticsStrings
    {
        public const string ReactieTijdInMinuten = "reactietijd-in-minuten";
        public const string Uit = "Uit";
        public const string Aan = "Aan";
        public const string Verlopen = "Verlopen";
        public const string AantalKinderen = "aantal-kinderen";
        public const string AantalPartners = "aantal-partners";
        public const string StatusCode = "StatusCode";
        public const string OpnieuwInstellenNaDeactivatie = "OpnieuwInstellenNaDeactivatie";
        public const string AanvragerOverleden = "AanvragerOverleden";
        public const string GeenKot = "GeenKot";
        /// <summary>
        /// This is a format string: string.Format(Verschil, 3) gives "Verschil: 3".
        /// </summary>
        public const string Verschil = "Verschil: {0}";
    }
}
