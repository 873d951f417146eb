namespace SELRANEX.Net.Services
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using SELRANEX.Net.Data.Enums;
    using SELRANEX.Net.Data.Models.Toeslagen;
    using SELRANEX.Net.Helpers;
    using SELRANEX.Net.Services.Data;

    /// <summary>
    /// Which childcare of a child counts on a date, and whether the child is entitled on a date.
    /// A part-year counts on a date when the date lies from its start up to and including its end.
    /// For the MPO pilot the whole year of the date counts: an institution with any part-year in
    /// that year is current, and its part-year on the date, else its last one of that year, is
    /// the one shown.
    /// </summary>
    public static class ValidationService
    {
        /// <summary>
        /// The institutions of the child with a part-year on the date. With iscedLevel only those
        /// whose care on the date is day care (early childhood education, ISCED level 0).
        /// </summary>
        public static List<KotKlantbeeldInstellingModel> GetInstellingen(KotKlantbeeldKindModel kind, DateTime peildatum, bool iscedLevel = false, bool isMpoPilot = false)
        {
            return kind.Instellingen
                .Where(instelling => GetDeeljaar(instelling, peildatum, isMpoPilot) is { } deeljaar
                                     && (!iscedLevel || deeljaar.OpvangType == KinderopvangType.Dagopvang))
                .ToList();
        }

        /// <summary>
        /// Null when the institution has no part-year on the date (for the pilot: in its year).
        /// </summary>
        public static KotKlantbeeldInstellingDeeljaarModel GetDeeljaar(KotKlantbeeldInstellingModel instelling, DateTime peildatum, bool isMpoPilot = false)
        {
            var deeljaar = instelling.Deeljaren.FirstOrDefault(x => IsOpDatum(x, peildatum));

            if (deeljaar == null && isMpoPilot)
            {
                deeljaar = instelling.Deeljaren
                    .Where(x => x.IngangsDatum.Year <= peildatum.Year && x.EindDatum.Year >= peildatum.Year)
                    .OrderBy(x => x.IngangsDatum)
                    .LastOrDefault();
            }

            return deeljaar;
        }

        /// <summary>
        /// The part-years on the date over all institutions of the child; each carries the id of its
        /// institution.
        /// </summary>
        public static List<KotKlantbeeldInstellingDeeljaarModel> GetDeeljaren(KotKlantbeeldKindModel kind, DateTime peildatum, bool isMpoPilot = false)
        {
            return kind.Instellingen
                .Select(instelling => GetDeeljaar(instelling, peildatum, isMpoPilot))
                .Where(deeljaar => deeljaar != null)
                .ToList();
        }

        /// <summary>
        /// False for a missing institution.
        /// </summary>
        public static bool OpvangHasDeeljaarForDate(KotKlantbeeldInstellingModel instelling, DateTime datum)
        {
            return instelling != null && GetDeeljaar(instelling, datum) != null;
        }

        /// <summary>
        /// Asks the backend for the decision on the date. An empty string means the child is
        /// entitled on that date; otherwise the message to show (no entitlement, or the data could
        /// not be fetched).
        /// </summary>
        public static async Task<string> ValideerRechtVoorKindOpDatum(DateTime datum, KotKlantbeeldKindModel kind)
        {
            var klantbeeld = await KotKlantbeeldService.Instance.GetKlantbeeldVoorRechtCheck(datum.ToApiDateFormat());

            if (klantbeeld == null)
            {
                return Resources.Resources.FO023;
            }

            var heeftRecht = klantbeeld.burger?.kinderen?.Any(x => x.bsn == kind.BSN) == true;
            return heeftRecht ? string.Empty : string.Format(Resources.Resources.LA075, datum.ToAppDateFormat());
        }

        private static bool IsOpDatum(KotKlantbeeldInstellingDeeljaarModel deeljaar, DateTime datum)
        {
            return deeljaar.IngangsDatum.Date <= datum.Date && datum.Date <= deeljaar.EindDatum.Date;
        }
    }
}
