using System;
using System.Collections.Generic;
using System.Linq;

namespace SELRANEX.Net.Services.Klantbeeld
{
    public static class MonthExtensions
    {
        /// <summary>
        /// Every Month value except Novemberuitkering and UnknownMonth, in the order of the underlying
        /// values.
        /// </summary>
        public static IEnumerable<Month> GetExistingMonths()
        {
            return ((Month[])Enum.GetValues(typeof(Month))).Where(x=> x !=Month.Novemberuitkering && x != Month.UnknownMonth);
        }

        /// <summary>
        /// This is compared with Maandnummer, so the enum values must equal calendar month numbers.
        /// </summary>
        public static int ToMonthNumber(this Month month)
        {
            return (int) month;
        }
    }
}
