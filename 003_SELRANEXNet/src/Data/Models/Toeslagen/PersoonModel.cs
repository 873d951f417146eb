/*
 * Basic person data, plus a text built from the name and income.
 */
using SELRANEX.Net.Resources;

namespace SELRANEX.Net.Data.Models.Toeslagen
{
    public class PersoonModel
    {
        public string BSN { get; set; }
        public string VolledigeNaam { get; set; }
        public string Inkomen { get; set; }
        /// <summary>
        /// Computed on each read by formatting the resource string with VolledigeNaam as {0} and
        /// Inkomen as {1}.
        /// </summary>
        public string A11YInkomen => string.Format(SELRANEX.Net.Resources.Resources.AC032, VolledigeNaam, Inkomen);
    }
}
