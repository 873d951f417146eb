/*
 * Holds one month's figures: month number, hours taken, average hourly rate, care type and
 * optional contract dates.
 */
using System;
using SELRANEX.Net.Data.Enums;

namespace SELRANEX.Net.Data.Models.Toeslagen
{
    public class MaandGegevens
    {
        public int Maandnummer { get; set; }
        public double AfgenomenOpvanguren { get; set; }
        public double GemiddeldUurtarief { get; set; }
        /// <summary>
        /// Declared as a public field, not a property like its neighbours.
        /// </summary>
        public KinderopvangType KinderopvangSoort;
        /// <summary>
        /// Both contract dates are nullable, so a missing date is null.
        /// </summary>
        public DateTimeOffset? IngangsdatumContract{ get; set; }
        public DateTimeOffset? EinddatumContract { get; set; }
    }
}
