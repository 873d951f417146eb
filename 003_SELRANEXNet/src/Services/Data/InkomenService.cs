/*
 * Loads inkomens for a peildatum into the Inkomens property of one shared instance; every access
 * to Instance also resets Json.NET's default settings to ignore nulls and unknown members.
 * GetInkomensForActiebericht loads only for years in the configured range. It then records the
 * year in GlobalAppSettings.Settings.ChosenYear and publishes an "Inkomens" message through
 * Xamarin.Forms MessagingCenter. Loads run under the inherited retry policy, and exceptions end in
 * an FO023 alert.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using SELRANEX.Net.Configuration;
using SELRANEX.Net.Data.Models.Toeslagen;
using SELRANEX.Net.Helpers;
using SELRANEX.Net.Mappers;
using SELRANEX.Net.Services.Backend;
using SELRANEX.Net.Services.Backend.ApiModel.KBD;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace SELRANEX.Net.Services.Data
{
    public class InkomenService: DataServiceBase
    {
        private static InkomenService _instance;
        private AuthenticatedRestService _authenticatedRestService;

        public InkomenService(AuthenticatedRestService authenticatedRestService)
        {
            _authenticatedRestService = authenticatedRestService;
        }

        public static InkomenService Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new InkomenService(AuthenticatedRestService.Instance);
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

        public InkomensModel Inkomens { get; set; }

        public async Task GetInkomens(DateTime peildatum)
        {
            if (ConnectivityHelper.IsConnectedToInternet())
            {
                try
                {
                    // Built per call from KlantbeeldBaseUrl, so a changed setting applies to the
                    // next load.
                    var dataService = _authenticatedRestService.For<IKlantBeeld>(GlobalAppSettings.Settings.KlantbeeldBaseUrl);
                    var result =
                        await RetryPolicy.ExecuteAsync(async () =>
                            await dataService.GetInkomensAsync(peildatum.ToApiDateFormat()));

                    // Unlike GetHuurtoeslagKlantbeeld and GetKgbKlantbeeld, a non-OK status throws
                    // nothing here: Inkomens keeps its previous value and no alert is shown.
                    if (result.StatusCode == HttpStatusCode.OK)
                    {
                        Inkomens = InkomensMapper.MapInkomens(result.Content);
                    }
                }
                catch (Exception ex)
                {
                    HandleException(ex,Resources.Resources.FO023);
                }
            }
        }

        /// <summary>
        /// Offline, or a year outside SelranexStartYear..SelranexEndYear (inclusive), returns false without a
        /// call. True only means a load was attempted. GetInkomens swallows its errors, so
        /// ChosenYear is still set and "Inkomens" still sent after a failure.
        /// </summary>
        public async Task<bool> GetInkomensForActiebericht(DateTime peildatum)
        {
            if (ConnectivityHelper.IsConnectedToInternet() && peildatum.Year <= GlobalAppSettings.Settings.ParametersVoorApp.SelranexEndYear && peildatum.Year >= GlobalAppSettings.Settings.ParametersVoorApp.SelranexStartYear)
            {
                await GetInkomens(peildatum);
                // Set only after GetInkomens has completed, so when the message below goes out
                // Inkomens holds whatever that load left.
                GlobalAppSettings.Settings.ChosenYear = peildatum.Year;
                // Reaches MessagingCenter subscribers registered for sender type InkomenService
                // and the message "Inkomens".
                MessagingCenter.Send(this, "Inkomens");
                return true;
            }

            return false;
        }

        public override void Reset()
        {
            // Clears the model only; the instance and ChosenYear stay.
            Inkomens = null;
        }
    }
}
