/*
 * Holds one child's change in childcare: hours, price, institution and dates, plus display texts
 * used to compose accessible labels.
 */
using System;

namespace SELRANEX.Net.Data.Models
{
    public class OpvangWijziging
    {
        public int Index { get; set; }
        public string Bsn { get; set; }
        public int AantalUrenOpvang { get; set; }
        public DateTime DatumIngang { get; set; }
        /// <summary>
        /// Nullable, unlike DatumIngang, so a change can have no end date.
        /// </summary>
        public DateTime? DatumEinde { get; set; }
        public string IdKoi { get; set; }
        public bool? GaatNaarSchool { get; set; }
        public double Uurprijs { get; set; }
        public string NaamOpvang { get; set; }
        public string TijdelijkOfDefinitiefTekst { get; set; }
        public string RegistratieNummerTekst { get; set; }
        public string CountLabel { get; set; }
        /// <summary>
        /// Built on every read, and a null part adds nothing: CountLabel "Kind 1" with NaamOpvang
        /// "De Hoek" gives "Kind 1 bij De Hoek".
        /// </summary>
        public string A11yCountlabel => CountLabel + " bij " + NaamOpvang;
        public string A11yRegistratienummer => RegistratieNummerTekst + " " + IdKoi;
        public bool IsTijdelijk { get; set; }

        public OpvangWijziging()
        {
        }
    }
}
