/*
 * Loads a Huurtoeslag klantbeeld for a peildatum and keeps the mapped model in
 * HuurtoeslagKlantbeeld. The shared instance is created on first access to Instance, and every
 * access also replaces Json.NET's process-wide default settings with ones that ignore nulls and
 * unknown members. GetHuurtoeslagKlantbeeld runs the request under the inherited retry policy. Any
 * failure, including a non-OK status, ends in an FO023 alert and leaves the previous model in
 * place.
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
using Refit;

namespace SELRANEX.Net.Services.Data
{
    public class HuurtoeslagKlantbeeldService: DataServiceBase
    {
        private static HuurtoeslagKlantbeeldService _instance;
        private AuthenticatedRestService _authenticatedRestService;

        /// <summary>
        /// Public so another AuthenticatedRestService can be supplied; the Instance getter always
        /// passes AuthenticatedRestService.Instance.
        /// </summary>
        public HuurtoeslagKlantbeeldService(AuthenticatedRestService authenticatedRestService)
        {
            _authenticatedRestService = authenticatedRestService;
        }

        public static HuurtoeslagKlantbeeldService Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new HuurtoeslagKlantbeeldService(AuthenticatedRestService.Instance);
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

        public HuurtoeslagKlantbeeldModel HuurtoeslagKlantbeeld { get; set; }

        public async Task GetHuurtoeslagKlantbeeld(DateTime peildatum)
        {
            if (ConnectivityHelper.IsConnectedToInternet())
            {
                try
                {
                    // A client is built per call, so a changed KlantbeeldBaseUrl applies to the
                    // next load.
                    var dataService = _authenticatedRestService.For<IKlantBeeld>(GlobalAppSettings.Settings.KlantbeeldBaseUrl);
                    ApiResponse<HuurtoeslagKlantbeeldDto> result =
                        await RetryPolicy.ExecuteAsync(async () =>
                            await dataService.GetHuurtoeslagKlantbeeldAsync(peildatum.ToApiDateFormat()));

                    if (result.StatusCode == HttpStatusCode.OK)
                    {
                        HuurtoeslagKlantbeeld = HuurtoeslagKlantbeeldMapper.MapHuurtoeslagKlantbeeldModel(result.Content, peildatum);
                    }
                    else
                    {
                        // Caught by the catch below, so the status goes to analytics and the FO023
                        // alert, not to the caller.
                        throw new KlantbeeldException(result.StatusCode);
                    }
                }
                catch (Exception ex)
                {
                    HandleException(ex,Resources.Resources.FO023);
                }
            }
        }

        /// <summary>
        /// Clears the model only; the shared instance is kept.
        /// </summary>
        public override void Reset()
        {
            HuurtoeslagKlantbeeld = null;
        }
    }
}
