/*
 * Fetches the zorgtoeslag Klantbeeld for a reference date through RetryPolicy and keeps the mapped
 * model in ZorgtoeslagKlantbeeld until Reset clears it. Only a 200 reply is mapped. Any other
 * status, like every other failure, goes to HandleException with FO023 instead of reaching the
 * caller. When offline the call does nothing.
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
    public class ZorgtoeslagKlantbeeldService :  DataServiceBase
    {
        private static ZorgtoeslagKlantbeeldService _instance;
        private AuthenticatedRestService _authenticatedRestService;
        
        public ZorgtoeslagKlantbeeldService(AuthenticatedRestService authenticatedRestService)
        {
            _authenticatedRestService = authenticatedRestService;
        }

        public static ZorgtoeslagKlantbeeldService Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ZorgtoeslagKlantbeeldService(AuthenticatedRestService.Instance);
                }

                // Every read of Instance resets Json.NET's process-wide DefaultSettings, not just
                // the first.
                JsonConvert.DefaultSettings = () => new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore,
                    MissingMemberHandling = MissingMemberHandling.Ignore
                };

                return _instance;
            }
        }

        /// <summary>
        /// Null until a fetch succeeds and again after Reset; a failed fetch keeps the previous
        /// value.
        /// </summary>
        public ZorgtoeslagKlantbeeldModel ZorgtoeslagKlantbeeld { get; set; }

        public async Task GetZorgtoeslagKlantbeeld(DateTime peildatum)
        {
            if (ConnectivityHelper.IsConnectedToInternet())
            {
                try
                {
                    // A new client is built for each fetch.
                    var dataService = _authenticatedRestService.For<IKlantBeeld>(GlobalAppSettings.Settings.KlantbeeldBaseUrl);

                    var ontvangenToeslagenResult =
                        await RetryPolicy.ExecuteAsync(async () =>
                            await dataService.GetZorgtoeslagKlantbeeldAsync(peildatum.ToApiDateFormat()));

                    if (ontvangenToeslagenResult.StatusCode == HttpStatusCode.OK)
                    {
                        ZorgtoeslagKlantbeeld = ZorgtoeslagKlantbeeldMapper.MapZorgtoeslagKlantbeeldModel(ontvangenToeslagenResult.Content);
                    }
                    else
                    {
                        // Raised only to be caught just below; the caller never sees it.
                        throw new KlantbeeldException(ontvangenToeslagenResult.StatusCode);
                    }
                }
                catch (Exception ex)
                {
                    HandleException(ex, Resources.Resources.FO023);
                }
            }
        }

        public override void Reset()
        {
            // Clears the model only; the instance and its rest service remain.
            ZorgtoeslagKlantbeeld = null;
        }
    }
}
