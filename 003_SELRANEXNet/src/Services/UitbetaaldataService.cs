/*
 * Returns the earliest date from a fixed, ascending list that falls on or after today, reading the
 * clock from DateTimeService.Instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELRANEX.Net.Services
{
    public static class UitbetaaldataService
    {
        /// <summary>
        /// Must stay in ascending order, because the lookup returns the first entry that matches.
        /// </summary>
        private static readonly List<DateTime> _uitbetaalData = new()
        {
            // 2023
            new DateTime(2023, 9, 20),
            new DateTime(2023, 10, 20),
            new DateTime(2023, 11, 20),
            new DateTime(2023, 12, 20),

            // 2024
            new DateTime(2024, 1, 22), new DateTime(2024, 2, 20),
            new DateTime(2024, 3, 20), new DateTime(2024, 4, 22),
            new DateTime(2024, 5, 20), new DateTime(2024, 6, 20),
            new DateTime(2024, 7, 22), new DateTime(2024, 8, 20),
            new DateTime(2024, 9, 20), new DateTime(2024, 10, 21),
            new DateTime(2024, 11, 20), new DateTime(2024, 12, 20),

            // 2025
            new DateTime(2025, 1, 20), new DateTime(2025, 2, 20),
            new DateTime(2025, 3, 20), new DateTime(2025, 4, 21),
            new DateTime(2025, 5, 20), new DateTime(2025, 6, 20),
            new DateTime(2025, 7, 21), new DateTime(2025, 8, 20),
            new DateTime(2025, 9, 22), new DateTime(2025, 10, 20),
            new DateTime(2025, 11, 20), new DateTime(2025, 12, 22),
        };

        /// <summary>
        /// With Now at 2024-04-21 15:00 this gives 2024-04-22, and on 2024-04-22 itself it gives
        /// that same day. After the last entry it returns default(DateTime) instead of throwing.
        /// </summary>
        public static DateTime GetNextUitbetaaldatum()
        {
            // Comparing only the Date parts drops the time of day from Now.
            return _uitbetaalData.FirstOrDefault(x => x.Date >= DateTimeService.Instance.Now.Date);
        }
    }
}
