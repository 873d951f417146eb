/*
 * Loads the toeslagen a person received for a reference date from the Klantbeeld API and keeps the
 * mapped result in OntvangenToeslagen. GetOntvangenToeslagen makes one call through RetryPolicy.
 * When that reply shows nothing running, ScanOtherYearsForToeslag walks the other years allowed by
 * the app parameters, and the first year with a hit stores a placeholder result marked as not this
 * year. The reply status and the throwOnboardingExceptions flag decide which errors reach the
 * caller and which go to HandleException. Reset clears the stored result but keeps the instance.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using SELRANEX.Net.Configuration;
using SELRANEX.Net.Data.Models.Toeslagen;
using SELRANEX.Net.Helpers;
using SELRANEX.Net.Mappers;
using SELRANEX.Net.Resources;
using SELRANEX.Net.Services.Backend;
using SELRANEX.Net.Services.Backend.ApiModel.KBD;
using SELRANEX.Net.View.ViewModels;
using Newtonsoft.Json;
using Polly;
using Refit;

namespace SELRANEX.Net.Services.Data
{
    public class OntvangenToeslagenService :  DataServiceBase
    {
        private static OntvangenToeslagenService _instance;
        private AuthenticatedRestService _authenticatedRestService;
        
        public OntvangenToeslagenService(AuthenticatedRestService authenticatedRestService)
        {
            _authenticatedRestService = authenticatedRestService;
        }

        public static OntvangenToeslagenService Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new OntvangenToeslagenService(AuthenticatedRestService.Instance);
                }

                // Every read of Instance, not only the first, replaces Json.NET's process-wide
                // DefaultSettings so that nulls and unknown members are ignored; this affects
                // every JsonConvert call that relies on the defaults.
                JsonConvert.DefaultSettings = () => new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore,
                    MissingMemberHandling = MissingMemberHandling.Ignore
                };

                return _instance;
            }
        }

        /// <summary>
        /// Null until a fetch succeeds and again after Reset. The year scan can set it to an object
        /// that carries only HeeftToeslagDitJaar = false.
        /// </summary>
        public OntvangenToeslagen OntvangenToeslagen { get; set; }

        public async Task GetOntvangenToeslagen(DateTime peildatum, bool throwOnboardingExceptions)
        {
            // When offline nothing is fetched, no exception is raised and OntvangenToeslagen keeps
            // whatever it held before.
            if (ConnectivityHelper.IsConnectedToInternet())
            {
                try
                {
                    // A new client is built on each call, so a changed KlantbeeldBaseUrl or token
                    // setup takes effect on the next fetch.
                    var dataService = _authenticatedRestService.For<IKlantBeeld>(GlobalAppSettings.Settings.KlantbeeldBaseUrl);

                    var ontvangenToeslagenResult = await RetryPolicy.ExecuteAsync(async () =>
                        await dataService.GetOntvangenToeslagenAsync(peildatum.ToApiDateFormat()));

                    // Three outcomes: a 200 is read further, a 204 becomes
                    // OverledenBurgerException, and any other status becomes KlantbeeldException
                    // carrying that status.
                    if (ontvangenToeslagenResult.StatusCode == HttpStatusCode.OK)
                    {
                        // When the reference date shows nothing running and the scan finds nothing
                        // either, OntvangenToeslagen is left unchanged and NoToeslagException is
                        // raised.
                        if (HeeftLopendeToeslagen(ontvangenToeslagenResult.Content))
                        {
                            OntvangenToeslagen = OntvangenToeslagenMapper.MapOntvangenToeslagenModel(ontvangenToeslagenResult.Content);
                        }
                        else
                        {
                            //If no payout, scan over years for previous payout
                            var gevondenToeslag = await ScanOtherYearsForToeslag(peildatum.ToApiDateFormat());
                            if (!gevondenToeslag)
                            {
                                throw new NoToeslagException();
                            }
                        }
                    }
                    else if (ontvangenToeslagenResult.StatusCode == HttpStatusCode.NoContent)
                    {
                        // A 204 reply is handled as its own case, separate from a 200 whose
                        // content lists no toeslagen.
                        throw new OverledenBurgerException();
                    }
                    else
                    {
                        throw new KlantbeeldException(ontvangenToeslagenResult.StatusCode);
                    }
                }
                catch (Exception ex)
                {
                    // OverledenBurgerException and NoToeslagException reach the caller only when
                    // throwOnboardingExceptions is true. KlantbeeldException reaches it in every
                    // case. Everything else, including those two when the flag is false and any
                    // error raised during the year scan, goes to HandleException with FO023 and
                    // the method returns normally.
                    if (throwOnboardingExceptions && (ex is OverledenBurgerException || ex is NoToeslagException)) 
                        throw;

                    if (ex is KlantbeeldException)
                    {
                        throw;
                    }
                    HandleException(ex, Resources.Resources.FO023);
                }
            }
        }

        /// <summary>
        /// Clears only the stored result; the singleton and its rest service stay in place.
        /// </summary>
        public override void Reset()
        {
            OntvangenToeslagen = null;
        }

        /// <summary>
        /// isMedebewonerBijHuurtoeslag alone makes this true; otherwise any one of the four heeft
        /// flags does. A null burgerToeslagenInfo or afgenomenToeslagen throws
        /// NullReferenceException, which GetOntvangenToeslagen catches and passes to
        /// HandleException.
        /// </summary>
        public bool HeeftLopendeToeslagen(OntvangenToeslagenDtoModel ontvangenToeslagenDto)
        {
            if (ontvangenToeslagenDto.burgerToeslagenInfo.isMedebewonerBijHuurtoeslag)
            {
                return true;
            }

            var afgenomenToeslagen = ontvangenToeslagenDto.burgerToeslagenInfo.afgenomenToeslagen;

            if (!afgenomenToeslagen.heeftHuurtoeslag && !afgenomenToeslagen.heeftKinderopvangtoeslag && !afgenomenToeslagen.heeftKindgebondenBudget && !afgenomenToeslagen.heeftZorgtoeslag)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Searches backward first, then forward, within SelranexStartYear..SelranexEndYear. Example: range
        /// 2020-2024 and reference year 2022 checks 2021, 2020, 2023, 2024, stopping at the first
        /// hit.
        /// </summary>
        private async Task<bool> ScanOtherYearsForToeslag(string peildatum)
        {
            // peildatum arrives already formatted by ToApiDateFormat and is read back with
            // DateTime.Parse under the current culture, so that format must be one Parse accepts.
            var year = DateTime.Parse(peildatum).Year;

            var firstYear = GlobalAppSettings.Settings.ParametersVoorApp.SelranexStartYear;

            var lastYear = GlobalAppSettings.Settings.ParametersVoorApp.SelranexEndYear;

            bool toeslagGevonden = false;

            // A single-year range leaves no other year to try, so no API calls are made.
            if (firstYear == lastYear)
            {
                return toeslagGevonden;
            }

            // At the last year only earlier years are checked, and at the first year only later
            // ones. A reference year outside the range also works: with range 2020-2024 and year
            // 2025, the final branch checks 2024 down to 2020, and the forward loop runs zero
            // times.
            if (year == lastYear)
            {
                toeslagGevonden = await HeeftToeslagInVerleden(year, firstYear);
            }
            else if (year == firstYear && !toeslagGevonden)
            {
                toeslagGevonden = await HeeftToeslagInToekomst(year, lastYear);
            }
            else
            {
                // For a year inside the range, the backward search runs first, and the forward
                // search runs only if it finds nothing.
                toeslagGevonden = await HeeftToeslagInVerleden(year, firstYear);

                if (!toeslagGevonden)
                {
                    toeslagGevonden = await HeeftToeslagInToekomst(year, lastYear);
                }
            }

            return toeslagGevonden;
        }

        private async Task<bool> HeeftToeslagInVerleden(int year, int firstYear)
        {
            var heeftToeslagInVerleden = false;

            var dataService = _authenticatedRestService.For<IKlantBeeld>(GlobalAppSettings.Settings.KlantbeeldBaseUrl);

            // Counts down from the year before the reference year to firstYear inclusive and
            // queries each year at 31 December. Calls here go directly, not through RetryPolicy,
            // so an exception ends the scan and propagates to the catch in GetOntvangenToeslagen.
            for (int i = (year - 1); i >= firstYear; i--)
            {
                var datumIngang = new DateTime(i, 12, 31);

                var toeslagenApiResult = await dataService.GetOntvangenToeslagenAsync(datumIngang.ToApiDateFormat());

                // A non-200 reply, such as a 204, is skipped and the scan moves on to the next
                // year.
                if (toeslagenApiResult.StatusCode == HttpStatusCode.OK && HeeftLopendeToeslagen(toeslagenApiResult.Content))
                {
                    // The matching year's reply is not mapped; only the flag is stored, and the
                    // break stops at the nearest year with a hit.
                    OntvangenToeslagen = new OntvangenToeslagen
                    {
                        HeeftToeslagDitJaar = false
                    };
                    heeftToeslagInVerleden = true;
                    break;
                }
            }

            return heeftToeslagInVerleden;

        }

        private async Task<bool> HeeftToeslagInToekomst(int year, int lastYear)
        {
            var heeftToeslagInToekomst = false;

            var dataService = _authenticatedRestService.For<IKlantBeeld>(GlobalAppSettings.Settings.KlantbeeldBaseUrl);

            // Counts up from the year after the reference year to lastYear inclusive and stops at
            // the first year that has a running toeslag.
            for (int i = (year + 1); i <= lastYear; i++)
            {
                //peildatum is 1 januari van huidige jaar
                var peildatum = new DateTime(i, 1, 1);

                var toeslagenApiResult = await dataService.GetOntvangenToeslagenAsync(peildatum.ToApiDateFormat());

                if (toeslagenApiResult.StatusCode == HttpStatusCode.OK && HeeftLopendeToeslagen(toeslagenApiResult.Content))
                {
                    // Sets the same placeholder as the backward search.
                    OntvangenToeslagen = new OntvangenToeslagen
                    {
                        HeeftToeslagDitJaar = false
                    };
                    heeftToeslagInToekomst = true;
                    break;
                }
            }

            return heeftToeslagInToekomst;
        }
    }
}
