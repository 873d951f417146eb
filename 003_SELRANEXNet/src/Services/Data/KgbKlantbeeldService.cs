/*
 * Loads a Kgb klantbeeld for a peildatum and keeps the mapped model in KgbKlantbeeld on one lazily
 * created shared instance. Each access to Instance also replaces Json.NET's default settings with
 * ones that ignore nulls and unknown members. GetKgbKlantbeeld builds a client from
 * KlantbeeldBaseUrl, calls it under the inherited retry policy and maps an OK response. A non-OK
 * status is raised as KlantbeeldException and, like any other exception, ends in the FO023 alert,
 * leaving the previous model in place.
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
    public class KgbKlantbeeldService: DataServiceBase
    {
        private static KgbKlantbeeldService _instance;
        private AuthenticatedRestService _authenticatedRestService;

        public KgbKlantbeeldService(AuthenticatedRestService authenticatedRestService)
        {
            _authenticatedRestService = authenticatedRestService;
        }

        public static KgbKlantbeeldService Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new KgbKlantbeeldService(AuthenticatedRestService.Instance);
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

        public KgbKlantbeeldModel KgbKlantbeeld { get; set; }

        public async Task GetKgbKlantbeeld(DateTime peildatum)
        {
            if (ConnectivityHelper.IsConnectedToInternet())
            {
                try
                {
                    var dataService = _authenticatedRestService.For<IKlantBeeld>(GlobalAppSettings.Settings.KlantbeeldBaseUrl);
                    ApiResponse<KgbKlantbeeldDto> result =
                        await RetryPolicy.ExecuteAsync(async () =>
                            await dataService.GetKgbKlantbeeldAsync(peildatum.ToApiDateFormat()));

                    if (result.StatusCode == HttpStatusCode.OK)
                    {
                        // Unlike the Huurtoeslag mapping, the peildatum is not passed to the
                        // mapper.
                        KgbKlantbeeld = KgbKlantbeeldMapper.MapKgbKlantbeeldModel(result.Content);
                    }
                    else
                    {
                        throw new KlantbeeldException(result.StatusCode);
                    }
                }
                catch (Exception ex)
                {
                    HandleException(ex,Resources.Resources.FO023);
                }
            }
        }

        public override void Reset()
        {
            // Clears the model only; the shared instance is kept.
            KgbKlantbeeld = null;
        }
    }
}
