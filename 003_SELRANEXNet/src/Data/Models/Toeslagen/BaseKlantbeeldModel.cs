/*
 * Holds the fields shared by the per-toeslag klantbeeld models: a pending-melding flag, the
 * applicant, the partner, a year amount and monthly amounts.
 */
using System.Collections.Generic;

namespace SELRANEX.Net.Data.Models.Toeslagen
{
    public class BaseKlantbeeldModel
    {
        public bool MeldingenInBehandeling { get; set; }
        public PersoonModel Aanvrager { get; set; }
        public PersoonModel ToeslagPartnerOpPeildatum { get; set; }
        public int Jaarbedrag { get; set; }
        /// <summary>
        /// Starts empty, not null, so callers can add or enumerate it directly.
        /// </summary>
        public List<KlantbeeldMaandbedragModel> Maandbedragen { get; set; } = new List<KlantbeeldMaandbedragModel>();
    }
}
