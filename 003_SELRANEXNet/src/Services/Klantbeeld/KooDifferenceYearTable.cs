/*
 * Compares, month by month, the childcare hours in KOO data for one institution against the hours
 * from klantbeeld, and summarizes whether any month has a difference, missing KOO hours or
 * out-of-range KOO hours. The constructor stores the child BSN and the last received month number,
 * replaces a null klantbeeld dictionary with an empty one, and calls Initialize, which fills
 * Months and the three summary flags once. Only months up to the last received month number are
 * checked for missing data and compared. For an institution that klantbeeld marks as
 * gastouderopvang, extra checks can zero out the KOO side of the comparison.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using SELRANEX.Net.Configuration;
using SELRANEX.Net.Data.Models.Toeslagen;
using SELRANEX.Net.Helpers;

namespace SELRANEX.Net.Services.Klantbeeld
{
    /// <summary>
    /// Class to store and handle difference of KOO and Klantbeeld for all months of the year
    /// </summary>
    public class KooDifferenceYearTable
    {
        /// <summary>
        /// Both sides are rounded to two decimals before comparing, and a rounded difference of
        /// exactly 1.00 already counts as above the threshold.
        /// </summary>
        private const int NumberOfDecimals = 2;
        private const double DifferenceThreshold = 1;

        /// <summary>
        /// The valid KOO range is 0 to 999.99 inclusive. The lower bound is checked on the
        /// unrounded value and the upper bound on the rounded one, so 999.994 is valid, while
        /// -0.001 is out of bounds even though it rounds to 0.
        /// </summary>
        private const double KooHourMinimumValidValue = 0;
        private const double KooHourMaximumValidValue = 999.99;

        /// <summary>
        /// Months whose number is at or below this value are treated as already received.
        /// </summary>
        private readonly int _laatstOntvangenMaandnummer;
        private readonly string _kindBsn;

        public KooDifferenceYearTable(KOInstelling afgenomenOpvanggevensInstellingModel, Dictionary<Month, double> klantbeeldJaarovericht, int laatstOntvangenMaandnummer, string kindBsn)
        {
            _kindBsn = kindBsn;
            _laatstOntvangenMaandnummer = laatstOntvangenMaandnummer;

            if (klantbeeldJaarovericht == null)
            {
                klantbeeldJaarovericht = new Dictionary<Month, double>();
            }

            Initialize(afgenomenOpvanggevensInstellingModel, klantbeeldJaarovericht);
        }

        public ReadOnlyCollection<MonthlyKooDifference> Months { get; private set; }

        public bool HasDifferenceInOneOfTheMonths { get; private set; }

        public bool HasMissingKooHoursInOneOfTheMonths { get; private set; }

        /// <summary>
        /// Is true when one of the KOO months has a value that is smaller then 0 or bigger then 999.99
        /// </summary>
        public bool HasOutOfBoundsKooHoursInOneOfTheMonths { get; private set; }

        private void Initialize(KOInstelling afgenomenOpvanggevensInstellingModel, Dictionary<Month, double> klantbeeldJaarovericht)
        {
            var kooJaarovericht = new Dictionary<Month, double>();
            KotKlantbeeldInstellingModel instellingFromKlantbeeld = null;
            // With no KOO model, no month has KOO data and no institution is looked up, so
            // received months with klantbeeld hours are all marked as missing KOO hours.
            if (afgenomenOpvanggevensInstellingModel != null)
            {
                kooJaarovericht = AfgenomenOpvangService.ConvertToDictionary(afgenomenOpvanggevensInstellingModel.Jaaroverzicht);
                instellingFromKlantbeeld = ZoekInstellingHelper.TryFindInstellingFromKlantbeeld(afgenomenOpvanggevensInstellingModel.IdKoi, _kindBsn);
            }

            var differenceMonths = new List<MonthlyKooDifference>();

            // Produces one entry per month from GetExistingMonths, which leaves out
            // Novemberuitkering and UnknownMonth.
            foreach (var month in MonthExtensions.GetExistingMonths())
            {
                var difference = new MonthlyKooDifference(month);
                var hasKooMultipleLinesOfDataWithDiffOpvangTypesForMonth = false;
                if (instellingFromKlantbeeld != null)
                {
                    if (instellingFromKlantbeeld.InstellingSoort == SELRANEX.Net.Data.Enums.InstellingSoort.Gastouderopvang)
                    {
                        hasKooMultipleLinesOfDataWithDiffOpvangTypesForMonth =
                            AfgenomenOpvangService.Instance
                                .MonthHasMultipleLinesOfDataWithDiffTypesForGastouder(month.ToMonthNumber(),
                                    afgenomenOpvanggevensInstellingModel?.Jaaroverzicht);

                        // Uses the first KOO line for this month number; the null-conditional
                        // operators keep this from throwing when the year overview is absent.
                        var maandGegevens = afgenomenOpvanggevensInstellingModel?.Jaaroverzicht?.Find(x => x.Maandnummer == month.ToMonthNumber());
                        if (maandGegevens != null)
                        {
                            var isChangeForGastouder = KooDifferenceLogic.MagGastouderWijzigenVoorMaand(maandGegevens, GlobalAppSettings.Settings.ChosenYear, instellingFromKlantbeeld);
                            // The types are incompatible exactly when a gastouder change is not
                            // allowed for that month.
                            difference.AreKooAndKlantbeeldGastouderTypesIncompatible = !isChangeForGastouder;
                        }
                    }

                    difference.HasKlantbeeldMultipleDeeljarenWithDiffOpvangTypes = KooDifferenceLogic.KlantbeeldBevatVerschillendeOpvangTypesInMaand(month.ToMonthNumber(), GlobalAppSettings.Settings.ChosenYear, instellingFromKlantbeeld);
                }
                

                bool hasMonthInKooData = kooJaarovericht.ContainsKey(month);
                bool hasMonthInKlantbeeldData = klantbeeldJaarovericht.ContainsKey(month);

                // A month missing on either side counts as 0 hours.
                double kooHoursValue = kooJaarovericht.ContainsKey(month) ? kooJaarovericht[month] : 0;
                double klantbeeldHoursValue = klantbeeldJaarovericht.ContainsKey(month) ? klantbeeldJaarovericht[month] : 0;

                bool newsletterIsAlreadyReceivedForMonth = month.ToMonthNumber() <= _laatstOntvangenMaandnummer;                

                // Missing KOO hours are flagged only for received months that have klantbeeld
                // data; the KOO branch below sets the flag back to false whenever KOO data exists.
                if (newsletterIsAlreadyReceivedForMonth && hasMonthInKlantbeeldData)
                {
                    difference.IsKooHoursMissing = !hasMonthInKooData;
                }

                if (hasMonthInKooData)
                {
                    // The year overview can be read without a null check here, because
                    // kooJaarovericht only holds months when the KOO model was non-null.
                    difference.IsKooDefinitieveStop = KooDifferenceLogic.HasDefinitieveStop(afgenomenOpvanggevensInstellingModel.Jaaroverzicht, month.ToMonthNumber());
                    if (difference.IsKooDefinitieveStop)
                    {
                        difference.DateKooDefinitieveStop = KooDifferenceLogic.GetDateDefinitieveStop(afgenomenOpvanggevensInstellingModel.Jaaroverzicht, month.ToMonthNumber());
                    }

                    difference.IsKooHoursMissing = false;
                    difference.KooHours = kooHoursValue;
                    difference.KooRoundedHours = Math.Round(kooHoursValue, NumberOfDecimals);
                    difference.IsKooHoursOutOfBounds = difference.KooHours < KooHourMinimumValidValue || difference.KooRoundedHours > KooHourMaximumValidValue;
                }

                if (hasMonthInKlantbeeldData)
                {
                    difference.KlantbeeldHours = klantbeeldHoursValue;
                    difference.KlantbeeldRoundedHours = Math.Round(klantbeeldHoursValue, NumberOfDecimals);
                    difference.HasKlantbeeldHours = true;
                }

                // Compares only received months where at least one side has data, with the absent
                // side counting as 0. For example, klantbeeld 120.456 rounds to 120.46 and KOO
                // 119.2 stays 119.2, giving a difference of 1.26, which is above the threshold.
                if (newsletterIsAlreadyReceivedForMonth && (hasMonthInKlantbeeldData || hasMonthInKooData))
                {
                    var valueA = difference.KlantbeeldRoundedHours ?? 0;
                    var valueB = difference.KooRoundedHours ?? 0;
                    // When the KOO value is out of range, has mixed gastouder lines or has
                    // incompatible types, KOO counts as 0; klantbeeld 50 against KOO 1200 then
                    // gives a difference of 50.
                    if (difference.IsKooHoursOutOfBounds || hasKooMultipleLinesOfDataWithDiffOpvangTypesForMonth || difference.AreKooAndKlantbeeldGastouderTypesIncompatible)
                    {
                        valueB = 0;
                    }

                    var diff = Math.Abs(valueA - valueB);
                    difference.RoundedDifference = Math.Round(diff, NumberOfDecimals);
                    difference.IsDifferenceAboveThreshold = difference.RoundedDifference >= DifferenceThreshold;
                    // Set for every compared month, even when the difference is 0.
                    difference.HasDifference = true;
                }

                if (hasKooMultipleLinesOfDataWithDiffOpvangTypesForMonth)
                {
                    difference.HasKooMultipleLinesOfDataWithDiffOpvangTypes = hasKooMultipleLinesOfDataWithDiffOpvangTypesForMonth;
                }

                differenceMonths.Add(difference);
            }

            // The difference flag counts only months at or above the threshold, not every month
            // with HasDifference set.
            Months = new ReadOnlyCollection<MonthlyKooDifference>(differenceMonths);
            HasDifferenceInOneOfTheMonths = Months.Any(x => x.IsDifferenceAboveThreshold);
            HasOutOfBoundsKooHoursInOneOfTheMonths = Months.Any(x => x.IsKooHoursOutOfBounds);
            HasMissingKooHoursInOneOfTheMonths = Months.Any(x => x.IsKooHoursMissing);
        }
    }
}
