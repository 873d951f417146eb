/*
 * Holds the comparison result for one month, filled in by KooDifferenceYearTable. The nullable
 * hour values stay null when that side has no data for the month, and the record's equality
 * compares every property, including the mutable ones.
 */
using System;

namespace SELRANEX.Net.Services.Klantbeeld
{
    public record MonthlyKooDifference(Month Month)
    {
        public double? KlantbeeldHours { get; set; }

        public double? KlantbeeldRoundedHours { get; set; }

        public bool HasKlantbeeldHours { get; set; }

        public bool HasKlantbeeldMultipleDeeljarenWithDiffOpvangTypes { get; set; }

        public bool AreKooAndKlantbeeldGastouderTypesIncompatible { get; set; }

        public double? KooHours { get; set; }

        public double? KooRoundedHours { get; set; }

        public bool IsKooHoursOutOfBounds { get; set; }

        public bool IsKooHoursMissing { get; set; }
        
        public bool IsKooDefinitieveStop { get; set; }

        public bool HasKooMultipleLinesOfDataWithDiffOpvangTypes { get; set; }
        
        public DateTimeOffset? DateKooDefinitieveStop { get; set; }

        /// <summary>
        /// Stays null for months that were not compared, such as months not yet received.
        /// </summary>
        public double? RoundedDifference { get; set; }

        public bool IsDifferenceAboveThreshold { get; set; }

        /// <summary>
        /// Means a comparison was made for this month, not that the two values differ.
        /// </summary>
        public bool HasDifference { get; set; }
    }
}
