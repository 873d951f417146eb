namespace SELRANEX.Net.Resources
{
    /// <summary>
    /// Ja and Nee are Dutch for yes and no.
    /// </summary>
    public static class Strings
    {
        /// <summary>
        /// Ja
        /// </summary>
        public const string Ja = "Ja";

        /// <summary>
        /// Nee
        /// </summary>
        public const string Nee = "Nee";
    }
}
