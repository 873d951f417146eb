/*
 * Holds one BaseKlantbeeldDto in a single property, with no other data or behavior.
 */
namespace SELRANEX.Net.Services.Backend.ApiModel.KBD
{
    public class ZorgtoeslagKlantbeeldDto
    {
        /// <summary>
        /// Klantbeeld zorgtoeslag
        /// </summary>
        public BaseKlantbeeldDto klantbeeldZorgtoeslag { get; set; }
    }
}
