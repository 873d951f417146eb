/*
 * Fetches the app parameters, turns the name/value list into a NamedParametersVoorApp, and caches
 * that as JSON in SecureStorage under the type's name. The cached copy is read first. When online,
 * a fresh result replaces it, sets ChosenYear and possibly PreMacPeriodActive in the global
 * settings, and shows alerts when the start or end year has moved up. Offline, or after any
 * failure, the cached copy is returned, or null if nothing was ever stored.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using SELRANEX.Net.Configuration;
using SELRANEX.Net.Helpers;
using SELRANEX.Net.Resources;
using SELRANEX.Net.Services.Backend;
using SELRANEX.Net.Services.Backend.ApiModel.PVA;
using SELRANEX.Net.View.Pages.Framework;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Xamarin.Forms;
using ApiParametersVoorApp = SELRANEX.Net.Services.Backend.ApiModel.PVA.ParametersVoorApp;

namespace SELRANEX.Net.Services.Data
{
    public class ParametersVoorAppService : DataServiceBase
    {
        private static ParametersVoorAppService _instance;
        private IParametersVoorApp _dataService;

        /// <summary>
        /// Private, so Instance is the only way to reach the service.
        /// </summary>
        private ParametersVoorAppService()
        {
        }

        public static ParametersVoorAppService Instance =>
            _instance ?? (_instance = new ParametersVoorAppService());

        public async Task<NamedParametersVoorApp> GetParametersAsync()
        {
            // The client is rebuilt on each call, so a changed PVABaseUrl applies on the next
            // call.
            _dataService = AuthenticatedRestService.Instance.For<IParametersVoorApp>(GlobalAppSettings.Settings.PVABaseUrl);
            var oldParamsAsString = await SecureStorage.GetAsync(nameof(NamedParametersVoorApp));
            NamedParametersVoorApp oldResult = null;
            // A missing or empty stored value leaves oldResult null, which is also what the method
            // returns offline.
            if (!string.IsNullOrEmpty(oldParamsAsString))
            {
                oldResult = JsonConvert.DeserializeObject<NamedParametersVoorApp>(oldParamsAsString);
            }
            if (ConnectivityHelper.IsConnectedToInternet())
            {
                try
                {
                    var result = new NamedParametersVoorApp();
                    var parametersVoorApp = await _dataService.GetParametersAsync();
                    // These four parameters are required. Single throws when a name is missing or
                    // appears twice, and int.Parse throws on non-numeric text; either goes to the
                    // catch, and the cached copy is returned.
                    result.SelranexStartYear = int.Parse(parametersVoorApp.parameters.Single(x => x.naam == nameof(NamedParametersVoorApp.SelranexStartYear)).waarde);
                    result.SelranexEndYear = int.Parse(parametersVoorApp.parameters.Single(x => x.naam == nameof(NamedParametersVoorApp.SelranexEndYear)).waarde);
                    result.MaximumLeeftijdKindDagopvang = int.Parse(parametersVoorApp.parameters.Single(x => x.naam == nameof(NamedParametersVoorApp.MaximumLeeftijdKindDagopvang)).waarde);
                    result.MinimumLeeftijdKindBSO = int.Parse(parametersVoorApp.parameters.Single(x => x.naam == nameof(NamedParametersVoorApp.MinimumLeeftijdKindBSO)).waarde);
                    // The two T+1 dates are read only when both are present. Otherwise they keep
                    // their MaxValue and MinValue defaults, and PreMacPeriodActive is left as it
                    // was.
                    if (parametersVoorApp.parameters.Any(x => x.naam == nameof(NamedParametersVoorApp.TPlus1MeldingOpvoerdatum)) && parametersVoorApp.parameters.Any(x => x.naam == nameof(NamedParametersVoorApp.TPlus1MaximaleMeldingIngangsdatum)))
                    {
                        string tPlus1MeldingOpvoerdatum = parametersVoorApp.parameters.Single(x => x.naam == nameof(NamedParametersVoorApp.TPlus1MeldingOpvoerdatum)).waarde;
                        string tPlus1MaximaleMeldingIngangsdatum = parametersVoorApp.parameters.Single(x => x.naam == nameof(NamedParametersVoorApp.TPlus1MaximaleMeldingIngangsdatum)).waarde;
                        // The value holds the day and month digits, left-padded to four characters
                        // and followed by the current year. For example, "105" becomes "0105" plus
                        // the year, which dMMyyyy reads as day 01, month 05. Text that does not
                        // parse falls back to MaxValue.
                        var isValidOpvoerdatum = DateTime.TryParseExact($"{tPlus1MeldingOpvoerdatum.PadLeft(4, '0')}{DateTimeService.Instance.Now.Year}", "dMMyyyy", GlobalAppSettings.Settings.CultureInfo, System.Globalization.DateTimeStyles.None, out var validTPlus1MeldingOpvoerdatum);
                        // Same layout, but placed in the next year; text that does not parse falls
                        // back to MinValue.
                        var isValidIngangsdatum = DateTime.TryParseExact($"{tPlus1MaximaleMeldingIngangsdatum.PadLeft(4, '0')}{DateTimeService.Instance.Now.Year + 1}", "dMMyyyy", GlobalAppSettings.Settings.CultureInfo, System.Globalization.DateTimeStyles.None, out var validTPlus1MeldingDagtakenIngangsdatum);
                        result.TPlus1MeldingOpvoerdatum = isValidOpvoerdatum ? validTPlus1MeldingOpvoerdatum : DateTime.MaxValue;
                        result.TPlus1MaximaleMeldingIngangsdatum = isValidIngangsdatum ? validTPlus1MeldingDagtakenIngangsdatum : DateTime.MinValue;
                        // True only when Now has reached the opvoerdatum and that date lies in
                        // SelranexEndYear. With the MaxValue fallback the first condition is
                        // always false.
                        GlobalAppSettings.Settings.PreMacPeriodActive = DateTimeService.Instance.Now >= result.TPlus1MeldingOpvoerdatum && result.SelranexEndYear == result.TPlus1MeldingOpvoerdatum.Year;
                    }

                    // Set on every successful fetch, replacing any year chosen earlier.
                    GlobalAppSettings.Settings.ChosenYear = result.SelranexEndYear;

                    // Comparison needs a cached copy, so the first run shows no alerts.
                    if (!string.IsNullOrEmpty(oldParamsAsString))
                    {
                        // For example, an end year going from 2024 to 2025 shows LA084 with 2025,
                        // while a rising start year shows LA083 with the old start year.
                        if (result.SelranexEndYear > oldResult.SelranexEndYear)
                        {
                            await Dialogs.AlertAsync(string.Format(Resources.Resources.LA084, result.SelranexEndYear), null);
                        }

                        if (result.SelranexStartYear > oldResult.SelranexStartYear)
                        {
                            await Dialogs.AlertAsync(string.Format(Resources.Resources.LA083, oldResult.SelranexStartYear), null);
                        }
                    }

                    // Written only after every step above succeeded; a failed fetch leaves the
                    // stored copy untouched.
                    await SecureStorage.SetAsync(nameof(NamedParametersVoorApp), JsonConvert.SerializeObject(result));
                    return result;
                }
                catch (Exception e)
                {
                    // After HandleException the method falls through and returns the cached copy.
                    HandleException(e);
                }
            }

            return oldResult;
        }

        public override void Reset()
        {
            // Drops the singleton so the next Instance read creates a new one; the entry in
            // SecureStorage stays.
            _instance = null;
        }
    }
}
