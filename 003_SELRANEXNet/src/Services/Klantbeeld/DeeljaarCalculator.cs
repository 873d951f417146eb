/*
 * Converts a care period's hours to and from calendar-month hours by prorating on days. Each
 * month's share is the number of that month's days the period covers, divided by the month's total
 * days. GetDaysInMonthWithinTerm counts the covered days and CalculateNominalToEffectiveRatio
 * turns the count into that share. The public methods multiply hours by the share to spread a
 * period over the months, or divide by it to scale partial-month hours up to a full month. Year
 * and month are checked before any date is built, and per-month results are keyed by the Month
 * enum.
 */
using SELRANEX.Net.Configuration;
using SELRANEX.Net.Data.Enums;
using SELRANEX.Net.Data.Models.Toeslagen;
using SELRANEX.Net.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELRANEX.Net.Services.Klantbeeld
{
    public static class DeeljaarCalculator
    {
        /// <summary>
        /// Scales hours from a partly covered month up to a full month by dividing by the covered
        /// share. For example, a term starting 16 April covers 15 of 30 days, giving a ratio of
        /// 0.5, so 60 hours becomes 120.
        /// </summary>
        public static double ConvertEffectiveHoursToNominalHours(
            double hoursToConvert,
            KotKlantbeeldInstellingDeeljaarModel deeljaar,
            int calendarMonth,
            int calendarYear)
        {
            GuardYearAndMonth(calendarYear, calendarMonth);

            var effectiveDaysInMonth = GetDaysInMonthWithinTerm(calendarYear, calendarMonth, deeljaar.IngangsDatum, deeljaar.EindDatum);

            // A month the term doesn't touch would give a ratio of 0, so returning early avoids
            // dividing by zero.
            if (effectiveDaysInMonth == 0)
            {
                return 0;
            }

            var ratio = CalculateNominalToEffectiveRatio(effectiveDaysInMonth, calendarYear, calendarMonth);

            return hoursToConvert / ratio;
        }

        /// <summary>
        /// Merges the per-month hours of every period by adding the values for the same month, so
        /// two periods that each cover part of March both add to the March total. A null list
        /// yields an empty dictionary.
        /// </summary>
        public static Dictionary<Month, double> GetEffectiveHoursInMonthsFromDeeljaren(List<KotKlantbeeldInstellingDeeljaarModel> deeljaren, int calendarYear)
        {
            var hoursByMonth = new Dictionary<Month, double>();

            if (deeljaren == null)
            {
                return hoursByMonth;
            }

            foreach (var deeljaar in deeljaren)
            {
                var calculatedHoursForDeeljaar = GetEffectiveHoursInMonthsFromDeeljaar(deeljaar, calendarYear);

                foreach (var monthHoursPair in calculatedHoursForDeeljaar)
                {
                    if (hoursByMonth.ContainsKey(monthHoursPair.Key))
                    {
                        hoursByMonth[monthHoursPair.Key] += monthHoursPair.Value;
                    }
                    else
                    {
                        hoursByMonth.Add(monthHoursPair.Key, monthHoursPair.Value);
                    }
                }
            }

            return hoursByMonth;
        }

        /// <summary>
        /// Spreads the period's AantalUren over the year's months in proportion to the days
        /// covered. For example, a period covering 10 of March's 31 days with 62 hours gives 20
        /// hours for March. Months with no covered days are left out rather than stored as 0.
        /// </summary>
        public static Dictionary<Month, double> GetEffectiveHoursInMonthsFromDeeljaar(KotKlantbeeldInstellingDeeljaarModel deeljaar, int calendarYear)
        {
            var effectiveHoursInMonth = new Dictionary<Month, double>();

            // With zero hours every month would be 0, so an empty dictionary is returned instead.
            if (deeljaar.AantalUren == 0)
            {
                return effectiveHoursInMonth;
            }

            foreach (var month in MonthExtensions.GetExistingMonths())
            {
                var effectiveDaysInMonth = GetDaysInMonthWithinTerm(
                    calendarYear,
                    month.ToMonthNumber(),
                    deeljaar.IngangsDatum,
                    deeljaar.EindDatum);

                if (effectiveDaysInMonth > 0)
                {
                    var ratio = CalculateNominalToEffectiveRatio(effectiveDaysInMonth, calendarYear, month.ToMonthNumber());
                    var effectiveHoursInMonthForDeeljaar = deeljaar.AantalUren * ratio;
                    effectiveHoursInMonth.Add(month, effectiveHoursInMonthForDeeljaar);
                }
            }

            return effectiveHoursInMonth;
        }

        /// <summary>
        /// Uses the same day count as the hour method but skips the hours check, so a period with
        /// zero hours still reports its covered days.
        /// </summary>
        public static Dictionary<Month, double> GetEffectiveDaysInMonthsFromDeeljaar(KotKlantbeeldInstellingDeeljaarModel deeljaar, int calendarYear)
        {
            var effectiveDaysInMonth = new Dictionary<Month, double>();

            foreach (var month in MonthExtensions.GetExistingMonths())
            {
                var effectiveDays = GetDaysInMonthWithinTerm(
                    calendarYear,
                    month.ToMonthNumber(),
                    deeljaar.IngangsDatum,
                    deeljaar.EindDatum);

                if (effectiveDays > 0)
                {
                    effectiveDaysInMonth.Add(month, effectiveDays);
                }
            }

            return effectiveDaysInMonth;
        }
        /// <summary>
        /// Works like ConvertEffectiveHoursToNominalHours but takes the term dates directly. When
        /// the term doesn't overlap the month, the day count of 0 is returned as the hours.
        /// </summary>
        public static double CalculateNominalHoursForMonthWithinTerm(
            int year,
            int month,
            double hoursForPartialMonth,
            DateTime startDateTerm,
            DateTime endDateTerm)
        {
            var effectiveDaysInMonth = GetDaysInMonthWithinTerm(year, month, startDateTerm, endDateTerm);

            if (effectiveDaysInMonth > 0)
            {
                var ratio = CalculateNominalToEffectiveRatio(effectiveDaysInMonth, year, month);
                return hoursForPartialMonth / ratio;
            }
            return effectiveDaysInMonth;
        }

        /// <summary>
        /// Counts the days of the month that fall within the term, inclusive at both ends. The
        /// start moves to the term start only when the term begins in this month, and the end moves
        /// likewise, so a term covering the whole month gives the month's full length. For example,
        /// a term from 10 to 20 March gives 20 - 10 + 1 = 11.
        /// </summary>
        private static int GetDaysInMonthWithinTerm(int calendarYear, int calendarMonth, DateTime beginningTerm, DateTime endingTerm)
        {
            GuardYearAndMonth(calendarYear, calendarMonth);

            var nominalDaysInMonth = DateTime.DaysInMonth(calendarYear, calendarMonth);

            var monthBeginning = new DateTime(calendarYear, calendarMonth, 1);
            // The end-of-day time makes a term that begins at any time on the last day still count
            // as overlapping.
            var monthEnding = new DateTime(calendarYear, calendarMonth, nominalDaysInMonth, 23, 59, 59); // inclusief day

            var termLapsedDuringMonth = monthEnding < beginningTerm || monthBeginning > endingTerm;
            if (termLapsedDuringMonth)
            {
                return 0;
            }

            var effectiveStart = monthBeginning;
            if (monthBeginning.Year == beginningTerm.Year && monthBeginning.Month == beginningTerm.Month)
            {
                effectiveStart = beginningTerm;
            }

            var effectiveEnd = monthEnding;
            if (monthEnding.Year == endingTerm.Year && monthEnding.Month == endingTerm.Month)
            {
                effectiveEnd = endingTerm;
            }


            // Only the day numbers are used, so the time of day on the term dates has no effect on
            // the count.
            var effectiveDaysInMonth = effectiveEnd.Day - effectiveStart.Day + 1; //inclusief day
            return effectiveDaysInMonth;
        }

        /// <summary>
        /// Returns the highest month key by the enum's ordering, or UnknownMonth for an empty
        /// dictionary.
        /// </summary>
        public static Month GetNewestKooMonth(Dictionary<Month, double> dictionary)
        {
            if (!dictionary.Any())
            {
                return Month.UnknownMonth;
            }

            return dictionary.OrderBy(x => x.Key).Last().Key;
        }

        private static double CalculateNominalToEffectiveRatio(int effectiveDaysInMonth, int calendarYear, int calendarMonth)
        {
            var nominalDaysInMonth = DateTime.DaysInMonth(calendarYear, calendarMonth);
            return ((double)effectiveDaysInMonth) / nominalDaysInMonth;
        }

        /// <summary>
        /// Rejects year 0 and months outside 1 to 12 with an ArgumentOutOfRangeException that names
        /// the bad argument.
        /// </summary>
        private static void GuardYearAndMonth(int calendarYear, int calendarMonth)
        {
            if (calendarYear == 0)
            {
                throw new ArgumentOutOfRangeException(nameof(calendarYear));
            }

            if (calendarMonth <= 0 || calendarMonth > 12)
            {
                throw new ArgumentOutOfRangeException(nameof(calendarMonth), "value must be between 1 and 12.");
            }
        }
    }
}
