using System;
using System.Collections.Generic;
using System.Linq;
using SELRANEX.Net.Configuration;
using SELRANEX.Net.Resources;
using SELRANEX.Net.Services;

namespace SELRANEX.Net.Helpers
{
    public static class DateTimeHelper
    {
        /// <summary>
        /// Returns the time for today, a word for yesterday, the weekday name within the last week, and otherwise the date.
        /// </summary>
        /// <returns>string</returns>
        public static string Humanize(this DateTime dateTime)
        {
            var now = DateTimeService.Instance.Now;

            // Compares against DateTimeService time, not DateTime.Now.
            if (dateTime.Date.Equals(now.Date)) return dateTime.ToString("HH:mm");
            if (dateTime.Date == now.AddDays(-1).Date) return Resources.Resources.LA098;
            // Example: on a Wednesday, dates from last Thursday through Monday show a weekday
            // name. Any date after today also passes this check.
            if (dateTime.Date >= now.AddDays(-6).Date)
            {
                var dayName = $"{dateTime:dddd}";
                // The day name comes from the current culture and can start lowercase, so only the
                // first letter is capitalised.
                return dayName.First().ToString().ToUpper() + dayName.Substring(1);
            }
            return dateTime.ToString("dd-MM-yyyy");
        }

        /// <summary>
        /// Calculates the age by providing the birth date and the compare date
        /// </summary>
        /// <param name="compareDate">The comparing date</param>
        /// <param name="birthDate">The birth date</param>
        /// <returns>Age (int)</returns>
        public static int CalculateAge(this DateTime compareDate, DateTime birthDate)
        {
            int age = compareDate.Year - birthDate.Year;

            // Subtracts the year that has not been completed yet. Birth 2000-02-29 and compare
            // 2023-02-28 gives 22; compare 2023-03-01 gives 23.
            if (birthDate > compareDate.AddYears(-age)) age--;

            return age;
        }

        /// <summary>
        /// Returns a string of the DateTime in the app's date format
        /// </summary>
        /// <param name="dateTime">The DateTime to format</param>
        /// <returns>string</returns>
        public static string ToAppDateFormat(this DateTime dateTime)
        {
            return dateTime.ToString(GlobalAppSettings.Settings.DateFormat);
        }

        /// <summary>
        /// Returns a string of the DateTimeOffset in the app's date format
        /// </summary>
        /// <param name="dateTimeOffset">The DateTimeOffset to format</param>
        /// <returns>string</returns>
        public static string ToAppDateFormat(this DateTimeOffset dateTimeOffset)
        {
            return dateTimeOffset.ToString(GlobalAppSettings.Settings.DateFormat);
        }

        /// <summary>
        /// Returns a string of the DateTime as yyyy-MM-dd
        /// </summary>
        /// <param name="dateTime">The DateTime to format</param>
        /// <returns>string</returns>
        public static string ToApiDateFormat(this DateTime dateTime)
        {
            return dateTime.ToString("yyyy-MM-dd");
        }

        /// <summary>
        /// Changes a existing DateTime's TimeOfDay property.
        /// The time must be between 00:00:00 and 23:59:59
        /// </summary>
        public static DateTime ChangeTime(this DateTime dateTime, TimeSpan timeSpan)
        {
            // Only the Hours to Milliseconds components are used, so Days are dropped: 1.02:00:00
            // sets 02:00.
            return ChangeTime(dateTime, timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds, timeSpan.Milliseconds);
        }

        /// <summary>
        /// Changes a existing DateTime's TimeOfDay property.
        /// The time must be between 00:00:00 and 23:59:59
        /// </summary>
        public static DateTime ChangeTime(this DateTime dateTime, int hours, int minutes, int seconds, int milliseconds = 0)
        {
            // Keeps the Kind. Out-of-range parts throw ArgumentOutOfRangeException.
            return new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, hours, minutes, seconds, milliseconds, dateTime.Kind);
        }

        /// <summary>
        /// Gets the next DateTime object based on 
        ///  - a provided DateTime as beginning 
        ///  - the TimeOfDay property
        /// If the time of day of the provided DateTime is already past the given time, the result falls on the next day.
        /// </summary>
        public static DateTime GetNextTimeOfDay(this DateTime dateTime, TimeSpan timeOfDay)
        {
            // Strictly greater: exactly at timeOfDay returns today. At 10:00, asking for 09:00
            // gives tomorrow at 09:00.
            if (dateTime.TimeOfDay > timeOfDay)
                dateTime = dateTime.AddDays(1);

            return ChangeTime(dateTime, timeOfDay);
        }

        /// <summary>
        /// Weekdays come back unchanged. Saturday or Sunday move to Monday with the same time of
        /// day.
        /// </summary>
        public static DateTime SnapToNextWorkDayOfTheWeek(this DateTime dateTime)
        {
            if (dateTime.DayOfWeek != DayOfWeek.Saturday && dateTime.DayOfWeek != DayOfWeek.Sunday)
                return dateTime;

            return GetNextTimeDayOfTheWeek(dateTime, DayOfWeek.Monday);
        }

        public static DateTime GetNextTimeDayOfTheWeek(this DateTime dateTime, DayOfWeek day)
        {
            return GetNextTimeDayOfTheWeek(dateTime, day, TimeSpan.Zero);
        }

        public static DateTime GetNextTimeDayOfTheWeek(this DateTime dateTime, DayOfWeek day, TimeSpan before)
        {
            // Past the 'before' time, the search starts at the next day, so the same weekday later
            // in the day gives next week's date. Time of day is kept.
            if (dateTime.TimeOfDay > before)
                dateTime = dateTime.AddDays(1);

            // Example: Thursday (4) to Monday (1) gives (1 - 4 + 7) % 7 = 4 days. Already on that
            // day gives 0.
            int days = ((int)day - (int)dateTime.DayOfWeek + 7) % 7;
            return dateTime.AddDays(days);
        }

        /// <summary>
        /// Retrieves the days within a month
        /// </summary>
        public static IEnumerable<int> GetDaysWithinMonthOfGivenPeriod(int month, int year, DateTime beginPeriod, DateTime endPeriod)
        {
            var days = DateTime.DaysInMonth(year, month);

            var returnDays = new List<int>();
            for (var s = 1; s <= days; s++)
            {
                // Each day is taken at midnight and both bounds are inclusive. A beginPeriod of
                // 10th 12:00 excludes the 10th, while an endPeriod later in the day includes its
                // own day.
                var date = new DateTime(year, month, s, 0, 0, 0, beginPeriod.Kind);
                
                if(date >= beginPeriod && date <= endPeriod)
                {
                    returnDays.Add(s);
                }
            }

            return returnDays;
        }
        
        public static DateTimeOffset ConvertToUtcDate(DateTimeOffset dateTimeOffset)
        {
            // Keeps the calendar date as written and drops the time and offset. 2024-05-01 01:00
            // +02:00 becomes 2024-05-01 00:00 +00:00, not the UTC date of 30 April.
            return new DateTimeOffset(dateTimeOffset.Year, dateTimeOffset.Month, dateTimeOffset.Day, 0, 0, 0,
                TimeSpan.Zero);
        }
        
        public static bool IsDateAfterMonthOrIsNull(DateTimeOffset? date, int afterMonth, int afterYear)
        {
            // Null becomes MaxValue, so a null date always counts as after.
            var utcDate = ConvertToUtcDate(date ?? DateTimeOffset.MaxValue);
            var daysInMonth = DateTime.DaysInMonth(afterYear, afterMonth);
            
            var utcMonthDate = new DateTimeOffset(afterYear, afterMonth, daysInMonth, 0, 0, 0, TimeSpan.Zero);
        
            // True only for a later month. Every day of afterMonth gives false, including the
            // last: for February 2024, 29-02 is false and 01-03 is true.
            return utcDate > utcMonthDate;
        }

        public static DateTime YearToPeildatum(this int year)
        {
            // Every branch overwrites this value. The current year gives today at midnight, an
            // earlier year gives 31 December, and a later year gives 1 January.
            var peildatum = DateTime.Now;
            
            if (year == DateTimeService.Instance.Now.Year)
            {
                peildatum = new DateTime(year, DateTimeService.Instance.Now.Month, DateTimeService.Instance.Now.Day);
            }
            else if (year < DateTimeService.Instance.Now.Year)
            {
                peildatum = new DateTime(year, 12, 31);
            }
            else if (year > DateTimeService.Instance.Now.Year)
            {
                peildatum = new DateTime(year, 1, 1);
            }
            
            return peildatum;
        }
    }
}
