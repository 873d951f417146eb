/*
 * Holds the app parameters in typed form with fallbacks for when the service sends nothing: both
 * years default to the current year, and the two dates default to the DateTime extremes.
 */
using System;
using SELRANEX.Net.Configuration;

namespace SELRANEX.Net.Services.Backend.ApiModel.PVA
{
    public class NamedParametersVoorApp
    {
        public int SelranexStartYear { get; set; } = DateTimeService.Instance.Now.Year;

        public int SelranexEndYear { get; set; } = DateTimeService.Instance.Now.Year;

        public int MaximumLeeftijdKindDagopvang { get; set; } = 5;

        public int MinimumLeeftijdKindBSO { get; set; } = 3;

        /// <summary>
        /// With MaxValue, Now is never on or after this date, so the PreMacPeriodActive check built
        /// from it stays false.
        /// </summary>
        public DateTime TPlus1MeldingOpvoerdatum { get; set; } = DateTime.MaxValue;

        public DateTime TPlus1MaximaleMeldingIngangsdatum { get; set; } = DateTime.MinValue;
    }
}
