/*
 * Holds the file names of three PNG image resources, extension included.
 */
namespace SELRANEX.Net.Resources
{
    public static class Images
    {
        public const string Rijkslogo = "RHS_logo.png";
        public const string Ster = "ster.png";
        public const string Telefoon = "telefoon.png";
    }
}
