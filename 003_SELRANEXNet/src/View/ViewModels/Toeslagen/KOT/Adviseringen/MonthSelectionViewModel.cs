using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using SELRANEX.Net.Data.Entities;
using SELRANEX.Net.Helpers;
using SELRANEX.Net.Services.Klantbeeld;

namespace SELRANEX.Net.View.ViewModels.Toeslagen.KOT.Adviseringen
{
    /// <summary>
    /// First step of the advice flow: the months with a difference worth acting on, each with the
    /// difference in hours, of which the user picks the one to check.
    /// </summary>
    public class MonthSelectionViewModel : AdviesKeuzeViewModel<MonthSelector, Month>
    {
        public MonthSelectionViewModel(List<MonthlyKooDifference> monthsWithValidDifferences, Action<MonthSelector> monthSelected, Action cancel)
            : base(monthsWithValidDifferences.Select(ToMonthSelector).ToList(), monthSelected, cancel)
        {
        }

        public List<MonthSelector> MonthSelector => Keuzes;

        /// <summary>
        /// The month name in Dutch, as elsewhere in the flow; missing or out-of-bounds hours from
        /// the provider show as such instead of a difference.
        /// </summary>
        private static MonthSelector ToMonthSelector(MonthlyKooDifference difference)
        {
            var naam = StringHelper.FirstCharToUpper(CultureInfo.GetCultureInfo("nl-NL").DateTimeFormat.GetMonthName(difference.Month.ToMonthNumber()));
            return new MonthSelector
            {
                Month = difference.Month,
                Text = naam,
                Naam = naam,
                Difference = difference.IsKooHoursMissing ? Resources.Resources.LA298
                    : difference.IsKooHoursOutOfBounds ? Resources.Resources.LA300
                    : $"{Resources.Resources.LA278} {difference.RoundedDifference}"
            };
        }
    }
}
