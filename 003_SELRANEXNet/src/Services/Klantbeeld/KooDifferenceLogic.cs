/*
 * Yes/no rules that compare a client's care settings (an instelling with its list of periods,
 * Deeljaren) against monthly records. They decide whether a month is fully covered, has a
 * temporary or definitive stop, or mixes care types or periods, and whether a Gastouder entry may
 * be changed for that month. MagGastouderWijzigenVoorMaand combines most of the other checks, and
 * it reaches the temporary-stop check through MagGastouderWijzigenVoorGebrokenMaand. Several
 * checks read periods by list position, treating the first and last entries as the outer bounds,
 * and many compare month numbers without the year.
 */
using SELRANEX.Net.Configuration;
using SELRANEX.Net.Data.Enums;
using SELRANEX.Net.Data.Models;
using SELRANEX.Net.Data.Models.Toeslagen;
using SELRANEX.Net.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELRANEX.Net.Services.Klantbeeld
{
    public static class KooDifferenceLogic
    {
        /// <summary>
        /// Returns true as soon as one month qualifies; GetMonthsWithValidDifferences returns every
        /// qualifying month in table order.
        /// </summary>
        public static bool TableContainsValidDifferences(KooDifferenceYearTable kooDifferenceTable)
        {
            return kooDifferenceTable.Months.Any(x => HasMonthDifferenceAboveThreshold(x));
        }

        public static List<MonthlyKooDifference> GetMonthsWithValidDifferences(KooDifferenceYearTable kooDifferenceTable)
        {
            return kooDifferenceTable.Months.Where(x => HasMonthDifferenceAboveThreshold(x)).ToList();
        }

        /// <summary>
        /// A month counts only when both flags are set; a month with only one of them is ignored.
        /// </summary>
        private static bool HasMonthDifferenceAboveThreshold(MonthlyKooDifference m) => m.HasDifference && m.IsDifferenceAboveThreshold;

        /// <summary>
        /// Gathers every day number of the month covered by a period that has both positive hours
        /// and a positive hourly rate, then requires each day from 1 to N to be among them. Periods
        /// with zero hours or rate leave gaps, so a month covered only by such a period is not
        /// full. A null instelling or period list gives an empty set and the answer false.
        /// </summary>
        public static bool IsFullMonthInKlantbeeld(int selectedMonthNumber, int year, KotKlantbeeldInstellingModel chosenInstellingFromKlantbeeld)
        {
            var daysInMonth = Enumerable.Range(1, DateTime.DaysInMonth(year, selectedMonthNumber));

            var allDaysWithinMonthAvailableInKlantbeeld = chosenInstellingFromKlantbeeld
                ?.Deeljaren
                ?.Where(deeljaar => deeljaar.AantalUren > 0 && deeljaar.Uurtarief > 0)
                .SelectMany(deeljaar => DateTimeHelper.GetDaysWithinMonthOfGivenPeriod(selectedMonthNumber, year, deeljaar.IngangsDatum, deeljaar.EindDatum))
                .Distinct();

            allDaysWithinMonthAvailableInKlantbeeld ??= Array.Empty<int>();

            return daysInMonth.All(day => allDaysWithinMonthAvailableInKlantbeeld.Contains(day));
        }

        /// <summary>
        /// A temporary stop is a month that lies within the outer bounds of the periods but is not
        /// fully covered. Examples are a gap between two periods or a period with zero hours in
        /// that month.
        /// </summary>
        public static bool BevatKlantbeeldTijdelijkeStopVoorMaand(int selectedMonthNumber, int year, KotKlantbeeldInstellingModel chosenInstellingFromKlantbeeld)
        {
            return !IsFullMonthInKlantbeeld(selectedMonthNumber, year, chosenInstellingFromKlantbeeld) && ValtMaandBinnenKlantbeeld(selectedMonthNumber, year, chosenInstellingFromKlantbeeld);
        }

        private static bool ValtMaandBinnenKlantbeeld(int selectedMonthNumber, int year, KotKlantbeeldInstellingModel chosenInstellingFromKlantbeeld)
        {
            var deeljarenCount = chosenInstellingFromKlantbeeld?.Deeljaren?.Count;

            if (deeljarenCount is null or 0)
            {
                return false;
            }

            // The month end is midnight at the start of the last day, so a period ending at any
            // time on that day still reaches it. If the first or last entry is null, the lifted
            // comparison yields false.
            var beginMaand = new DateTime(year, selectedMonthNumber, 1);
            var daysInMonth = DateTime.DaysInMonth(year, selectedMonthNumber);
            var eindMaand = new DateTime(year, selectedMonthNumber, daysInMonth);
            var lastDeelJaarIndex = (int)deeljarenCount - 1;
            // This assumes the periods are sorted by date. The first period's start and the last
            // period's end give the outer bounds. An empty period list has returned false
            // above.
            return chosenInstellingFromKlantbeeld?.Deeljaren[0]?.IngangsDatum <= beginMaand &&
                chosenInstellingFromKlantbeeld?.Deeljaren[lastDeelJaarIndex]?.EindDatum >= eindMaand;

        }

        /// <summary>
        /// Applies only to Gastouderopvang instellingen; any other kind returns false.
        /// </summary>
        public static bool KlantbeeldBevatVerschillendeOpvangTypesInMaand(int selectedMonthNumber, int year, KotKlantbeeldInstellingModel chosenInstellingFromKlantbeeld)
        {
            var isKinderdagverblijfAanwezigInklantbeeld = chosenInstellingFromKlantbeeld.InstellingSoort == InstellingSoort.Gastouderopvang;

            if (isKinderdagverblijfAanwezigInklantbeeld is false)
            {
                return false;
            }

            // Only periods that start or end in this month number are considered, and the year may
            // match on either date. A period that spans the whole month without starting or ending
            // in it is not counted. More than one distinct OpvangType among these periods means
            // the month mixes care types.
            var deeljarenKlantbeeldForeMonth = chosenInstellingFromKlantbeeld
                ?.Deeljaren
                ?.Where(deeljaar =>
                    (deeljaar.IngangsDatum.Month == selectedMonthNumber || deeljaar.EindDatum.Month == selectedMonthNumber) && (deeljaar.IngangsDatum.Year == year || deeljaar.EindDatum.Year == year));

            var differentOpvangTypesInKlantbeeldForMonth = deeljarenKlantbeeldForeMonth
                .GroupBy(x => x.OpvangType).Count() > 1;

            if (differentOpvangTypesInKlantbeeldForMonth is true)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Compares month numbers without the year. Two or more periods starting in the month, or
        /// two or more ending in it, count as multiple.
        /// </summary>
        public static bool BevatKlantbeeldMeerdereDeeljarenInMaand(int selectedMonthNumber, int year, KotKlantbeeldInstellingModel chosenInstellingFromKlantbeeld)
        {
            var deeljarenKlantbeeldStartInMonth = chosenInstellingFromKlantbeeld
                ?.Deeljaren
                ?.Where(deeljaar =>
                    deeljaar.IngangsDatum.Month == selectedMonthNumber);

            var deeljarenKlantbeeldEndInMonth = chosenInstellingFromKlantbeeld
                ?.Deeljaren
                ?.Where(deeljaar =>
                    deeljaar.EindDatum.Month == selectedMonthNumber);

            var deeljarenCountStartInMonth = deeljarenKlantbeeldStartInMonth.Count();
            var deeljarenCountEndInMonth = deeljarenKlantbeeldEndInMonth.Count();

            if (deeljarenCountStartInMonth > 1 || deeljarenCountEndInMonth > 1)
            {
                return true;
            }

            var deeljaarEndingInMonth = deeljarenKlantbeeldEndInMonth.FirstOrDefault();
            var deeljaarStartingInMonth = deeljarenKlantbeeldStartInMonth.FirstOrDefault();

            // When one period ends and one starts in the month, they are distinct periods if the
            // start lies after the end. For example, A ending 14 May and B starting 15 May gives
            // true. A single period that starts and ends in the same month has its start before
            // its end, so it does not count.
            if (deeljaarEndingInMonth != null && deeljaarStartingInMonth != null &&
               deeljaarStartingInMonth.IngangsDatum > deeljaarEndingInMonth.EindDatum) //start and end might be same deeljaar
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// A valid rate lies strictly between 0 and 100; a null rate fails both comparisons and
        /// gives false.
        /// </summary>
        public static bool IsUurTariefValid(double? kooUurtarief)
        {
            if (kooUurtarief > 0 && kooUurtarief < 100)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Keeps the same upper bound but also accepts a rate of exactly 0.
        /// </summary>
        public static bool IsUurTariefValidForDefinitieveStop(double? kooUurtarief)
        {
            if (kooUurtarief >= 0 && kooUurtarief < 100)
            {
                return true;
            }

            return false;
        }

        public static bool HasDefinitieveStop(List<MaandGegevens> jaaroverzicht, int selectedMonthNumber)
        {
            return jaaroverzicht.Any(maand => IsValidDefinitieveStop(maand, selectedMonthNumber));
        }

        /// <summary>
        /// Returns the contract end date of the first matching record, or null when none matches.
        /// </summary>
        public static DateTimeOffset? GetDateDefinitieveStop(List<MaandGegevens> jaaroverzicht, int selectedMonthNumber)
        {
            var maand = jaaroverzicht.FirstOrDefault(maand => IsValidDefinitieveStop(maand, selectedMonthNumber));

            if (maand?.EinddatumContract is not null)
            {
                return maand.EinddatumContract.Value;
            }

            return null;
        }

        /// <summary>
        /// A record matches when its month number is the selected one and its contract end date
        /// falls in that month. The year comes from GlobalAppSettings.Settings.ChosenYear, not from
        /// a parameter.
        /// </summary>
        private static bool IsValidDefinitieveStop(MaandGegevens maandGegevens, int selectedMonthNumber)
        {
            return maandGegevens is not null
                && maandGegevens.Maandnummer == selectedMonthNumber
                && maandGegevens.EinddatumContract is not null
                && maandGegevens.EinddatumContract?.Month == selectedMonthNumber
                && maandGegevens.EinddatumContract?.Year == GlobalAppSettings.Settings.ChosenYear;
        }

        /// <summary>
        /// Maps Dagopvang to false and BuitenschoolseOpvang to true; every other value, including
        /// Unknown, gives null.
        /// </summary>
        public static bool? ConvertToGaatNaarBasisschool(KinderopvangType kinderopvangType)
        {
            return kinderopvangType switch
            {
                KinderopvangType.Dagopvang => false,
                KinderopvangType.BuitenschoolseOpvang => true,
                _ => null
            };
        }
        /// <summary>
        /// Decides whether a partly covered month may still be changed, and a temporary stop always
        /// allows it. Otherwise the month must be the start month of the first period or the end
        /// month of the last period, compared by month number only. In either case the change is
        /// refused when that boundary period is BuitenschoolseOpvang and the record is Dagopvang.
        /// Any other partial month is refused.
        /// </summary>
        public static bool MagGastouderWijzigenVoorGebrokenMaand(MaandGegevens kooMaandGegevens, int year, KotKlantbeeldInstellingModel chosenInstellingFromKlantbeeld)
        {
            if (BevatKlantbeeldTijdelijkeStopVoorMaand(kooMaandGegevens.Maandnummer, year, chosenInstellingFromKlantbeeld)) // tijdelijke stop
            {
                return true;
            }

            var deeljarenCount = chosenInstellingFromKlantbeeld?.Deeljaren?.Count;

            // A null instelling or period list has no boundary months, so no change is allowed.
            if (deeljarenCount is null)
            {
                return false;
            }

            var lastDeelJaarIndex = (int)deeljarenCount - 1;
            var firstDeelJaar = chosenInstellingFromKlantbeeld?.Deeljaren[0];
            var lastDeelJaar = chosenInstellingFromKlantbeeld?.Deeljaren[lastDeelJaarIndex];
            var startDateFirstDeelJaar = chosenInstellingFromKlantbeeld?.Deeljaren[0]?.IngangsDatum;
            var endDateLastDeelJaar = chosenInstellingFromKlantbeeld?.Deeljaren[lastDeelJaarIndex]?.EindDatum;

            if (startDateFirstDeelJaar.Value.Month == kooMaandGegevens.Maandnummer) // startmaand

            {
                if (firstDeelJaar.OpvangType == KinderopvangType.BuitenschoolseOpvang && kooMaandGegevens.KinderopvangSoort == KinderopvangType.Dagopvang)
                {
                    return false;
                }
                return true;
            }

            if (endDateLastDeelJaar.Value.Month == kooMaandGegevens.Maandnummer) // eind maand
            {
                if (lastDeelJaar.OpvangType == KinderopvangType.BuitenschoolseOpvang && kooMaandGegevens.KinderopvangSoort == KinderopvangType.Dagopvang)
                {
                    return false;
                }
                return true;
            }

            // anders nooit toevoegen
            return false;
        }

        /// <summary>
        /// All three checks run before any early return, so IsFullMonthInKlantbeeld runs even for
        /// an unknown care type. Refusals apply in this order: unknown type, mixed types in the
        /// month, a partial month not allowed by the broken-month rule, then a care-type clash.
        /// </summary>
        public static bool MagGastouderWijzigenVoorMaand(MaandGegevens kooMaandGegevens, int year, KotKlantbeeldInstellingModel chosenInstellingFromKlantbeeld)
        {
            var checkMeerderedeDeelJarenInMaand = KlantbeeldBevatVerschillendeOpvangTypesInMaand(kooMaandGegevens.Maandnummer, year, chosenInstellingFromKlantbeeld); //check for iedere instanties die één deeljaar hebben die kruisen binnen de maand voor meerdere deel jaren
            var isOpvangTypeOnbekend = kooMaandGegevens.KinderopvangSoort is KinderopvangType.Unknown;
            var valtAantalUrenKlantbeeldWelBinnenMaand = IsFullMonthInKlantbeeld(kooMaandGegevens.Maandnummer, year, chosenInstellingFromKlantbeeld); //check voor aantal uren dat klantbeeld beslaat

            if (isOpvangTypeOnbekend)
            {
                return false;
            }

            if (checkMeerderedeDeelJarenInMaand is true)
            {
                return false;
            }

            if (valtAantalUrenKlantbeeldWelBinnenMaand is false && !MagGastouderWijzigenVoorGebrokenMaand(kooMaandGegevens, year, chosenInstellingFromKlantbeeld))
            {
                return false;
            }

            // Takes the care type of the first period that spans the month, comparing month
            // numbers only. When no period matches, the care type stays unknown.
            var opvangTypeKlant = chosenInstellingFromKlantbeeld.Deeljaren.Where(x => x.IngangsDatum.Month <= kooMaandGegevens.Maandnummer && x.EindDatum.Month >= kooMaandGegevens.Maandnummer).FirstOrDefault()?.OpvangType;

            // A Dagopvang record may not replace a BuitenschoolseOpvang period. When no period
            // matched, opvangTypeKlant is null and this check passes.
            if (kooMaandGegevens.KinderopvangSoort == KinderopvangType.Dagopvang && opvangTypeKlant == KinderopvangType.BuitenschoolseOpvang)
            {
                return false;
            }

            return true;
        }
    }
}
