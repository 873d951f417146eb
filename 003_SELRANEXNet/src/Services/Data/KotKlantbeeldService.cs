/*
 * Loads a Kot klantbeeld for a year or a peildatum string and keeps the mapped model in
 * KotKlantbeeld on one lazily created shared instance. GetOrRefreshKlantbeeldForYear turns a year
 * into a peildatum and calls GetOrRefreshKotKlantbeeld, then reads the _laadFout flag that call
 * leaves behind. Only after an error-free load does it record the year in ChosenYear and publish
 * "KotKlantbeeld". GetKlantbeeldVoorRechtCheck and GetInstelling make single calls without retry
 * or alert and return null when offline or on error.
 */
using System;
using System.Threading.Tasks;
using SELRANEX.Net.Configuration;
using SELRANEX.Net.Data.Models.Toeslagen;
using SELRANEX.Net.Helpers;
using SELRANEX.Net.Mappers;
using SELRANEX.Net.Resources;
using SELRANEX.Net.Services.Backend;
using SELRANEX.Net.Services.Backend.ApiModel.KBD;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace SELRANEX.Net.Services.Data
{
    public class KotKlantbeeldService : DataServiceBase
    {
        private static KotKlantbeeldService _instance;

        private IKlantBeeld _dataService;

        /// <summary>
        /// Cleared at the start of each online load in GetOrRefreshKotKlantbeeld and set when that
        /// method handles an error; GetOrRefreshKlantbeeldForYear reads it right after awaiting the
        /// load.
        /// </summary>
        private bool _laadFout;

        private KotKlantbeeldService() { }

        public static KotKlantbeeldService Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new KotKlantbeeldService();
                }

                var settings = new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore,
                    MissingMemberHandling = MissingMemberHandling.Ignore
                };
                JsonConvert.DefaultSettings = () => settings;

                return _instance;
            }
        }

        public KotKlantbeeldModel KotKlantbeeld { get; set; }

        /// <summary>
        /// Offline, or a year outside SelranexStartYear..SelranexEndYear (inclusive), returns false without a
        /// call. A year equal to ChosenYear, which InkomenService also sets, returns true without
        /// loading.
        /// </summary>
        public async Task<bool> GetOrRefreshKlantbeeldForYear(int jaar)
        {
            if (ConnectivityHelper.IsConnectedToInternet() && jaar <= GlobalAppSettings.Settings.ParametersVoorApp.SelranexEndYear && jaar >= GlobalAppSettings.Settings.ParametersVoorApp.SelranexStartYear)
            {
                if (GlobalAppSettings.Settings.ChosenYear != jaar)
                {
                    // Starts as today's date without time; past years use their last day and
                    // future years their first. With current year Y, jaar Y-1 gives 31-12-(Y-1),
                    // jaar Y+1 gives 01-01-(Y+1), and jaar Y keeps today.
                    var peildatum = new DateTime(DateTimeService.Instance.Now.Year, DateTimeService.Instance.Now.Month, DateTimeService.Instance.Now.Day);
                    if (jaar < DateTimeService.Instance.Now.Year)
                        peildatum = new DateTime(jaar, 12, 31);
                    else if (jaar > DateTimeService.Instance.Now.Year)
                        peildatum = new DateTime(jaar, 1, 1);

                    // KlantbeeldException and IncompleteKlantbeeldException pass through this
                    // await to the caller of this method.
                    await GetOrRefreshKotKlantbeeld(peildatum.ToString("dd-MM-yyyy"));
                    if (_laadFout)
                        return false;
                    // Reached only if the load did not throw. KlantbeeldException and
                    // IncompleteKlantbeeldException skip this, so the same year is tried again
                    // next time. Other errors are handled inside and also leave ChosenYear as it was.
                    GlobalAppSettings.Settings.ChosenYear =  jaar;
                    MessagingCenter.Send(this, "KotKlantbeeld");
                }

                return true;
            }

            return false;
        }

        public async Task GetOrRefreshKotKlantbeeld(string peildatum)
        {
            if (ConnectivityHelper.IsConnectedToInternet())
            {
                try
                {
                    // Cleared first so a handled error from an earlier call does not carry into
                    // this one.
                    _laadFout = false;
                    _dataService = AuthenticatedRestService.Instance.For<IKlantBeeld>(GlobalAppSettings.Settings.KlantbeeldBaseUrl);
                    var result =
                        await RetryPolicy.ExecuteAsync(async () =>
                            await _dataService.GetKotKlantbeeldAsync(peildatum));
                        
                    if (result.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        KotKlantbeeld = await KotKlantbeeldMapper.CreateKotKlantbeeldModel(result.Content);
                    }
                    else
                    {
                        throw new KlantbeeldException(result.StatusCode);
                    }
                }
                catch (IncompleteKlantbeeldException)
                {
                    // Listed before the general catch so this exception reaches the caller instead
                    // of being handled and flagged.
                    throw;
                }
                catch (Exception ex)
                {
                    // A bare throw keeps the stack trace of the status error raised above.
                    if (ex is KlantbeeldException)
                        throw;
                    // Only errors handled here set the flag, and they also show the FO023 alert.
                    _laadFout = true;
                    HandleException(ex,Resources.Resources.FO023);
                }
            }
        }

        public async Task<KotKlantbeeldDto> GetKlantbeeldVoorRechtCheck(string peildatum)
        {
            if (ConnectivityHelper.IsConnectedToInternet())
            {
                try
                {
                    _dataService = AuthenticatedRestService.Instance.For<IKlantBeeld>(GlobalAppSettings.Settings.KlantbeeldBaseUrl);
                    var result =
                        await _dataService.GetKotKlantbeeldAsync(peildatum);

                    //Als status code OK dan is er een KotKlantbeeldDto terug komen
                    if (result.StatusCode == System.Net.HttpStatusCode.OK)
                        return result.Content;

                    //Als Status code noContent dan is er geen KOTKlantbeeldDto terug gekomen die gebruikt kan worden.
                    if (result.StatusCode == System.Net.HttpStatusCode.NoContent)
                    {
                        // An empty DTO separates a NoContent reply from null, which covers
                        // offline, any other status and exceptions.
                        return new KotKlantbeeldDto();
                    }

                    return null;
                }
                catch (Exception e)
                {
                    // Tracked without the extra properties or alert that HandleException adds.
                    BraroNix.Analytics.Analytics.TrackHandledException(e);
                    return null;
                }
            }

            return null;
        }

        public async Task<KinderopvangInstelling> GetInstelling(string koiId, bool isBuitenland)
        {
            if (ConnectivityHelper.IsConnectedToInternet())
            {
                try
                {
                    // Same IKlantBeeld interface but the KinderopvangOrganisatieBaseUrl base URL;
                    // this client is not kept in _dataService.
                    var instellingService = AuthenticatedRestService.Instance.For<IKlantBeeld>(GlobalAppSettings.Settings
                        .KinderopvangOrganisatieBaseUrl);

                    var result = await instellingService.GetInstellingAsync(koiId, isBuitenland);

                    return result;
                }
                catch (Exception ex)
                {
                    HandleException(ex);
                }   
            }

            return null;
        }

        public override void Reset()
        {
            // The shared reference is dropped along with the fields, so the next Instance access
            // builds a new object with _laadFout false. ChosenYear is left as is, so a later
            // GetOrRefreshKlantbeeldForYear for that same year returns true without loading.
            _instance = null;
            _dataService = null;
            KotKlantbeeld = null;
        }
    }
}
