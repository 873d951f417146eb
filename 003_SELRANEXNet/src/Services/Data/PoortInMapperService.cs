/*
 * Sends change requests to the PoortInMapper API. Each public method builds one request object
 * from its arguments, sends it through RetryPolicy and returns the HTTP status. An ApiException is
 * passed to HandleException and its status is returned instead, while exceptions of other types
 * reach the caller. The Refit client is created once per instance, when the field initializer
 * runs, from the URL configured at that moment.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using SELRANEX.Net.Configuration;
using SELRANEX.Net.Helpers;
using SELRANEX.Net.Services.Backend;
using SELRANEX.Net.Services.Backend.ApiModel.PIM;
using Newtonsoft.Json;
using Polly;
using Refit;

namespace SELRANEX.Net.Services.Data
{
    public class PoortInMapperService : DataServiceBase
    {
        private static PoortInMapperService _instance;

        /// <summary>
        /// Runs when the instance is constructed on the first Instance read, so
        /// AuthenticatedRestService and PoortInMapperBaseUrl must be ready by then.
        /// </summary>
        private IPoortInMapper _dataService =
            AuthenticatedRestService.Instance.For<IPoortInMapper>(GlobalAppSettings.Settings
                .PoortInMapperBaseUrl);

        private PoortInMapperService()
        {
        }

        public static PoortInMapperService Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new PoortInMapperService();
                }


                // Every read of Instance resets Json.NET's process-wide DefaultSettings to ignore
                // nulls and unknown members.
                JsonConvert.DefaultSettings = () => new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore,
                    MissingMemberHandling = MissingMemberHandling.Ignore
                };

                return _instance;
            }
        }

        /// <summary>
        /// After this, the next Instance read builds a new service whose client uses the URL
        /// configured at that time.
        /// </summary>
        public override void Reset()
        {
            _instance = null;
            _dataService = null;
        }

        public async Task<HttpStatusCode> UpdateInkomen(string bsn, int jaar, int inkomen)
        {
            try
            {
                var request = new InkomenWijzigenRequest
                {
                    Inkomen = inkomen,
                    Jaar = jaar,
                    BSN = bsn,
                };

                // GetValueOrDefault turns a missing status into 0 rather than a real HTTP code.
                var setInkomenResponse = await RetryPolicy.ExecuteAsync(async () => await _dataService.SetInkomenAsync(request));
                return setInkomenResponse.StatusCode.GetValueOrDefault();
            }
            catch (ApiException e)
            {
                HandleException(e);
                // Returns the error status, so callers must check the code, not rely on an
                // exception.
                return e.StatusCode;
            }
        }

        public async Task<HttpStatusCode> UpdateOpvang(int aantalUrenOpvang, string bsn, DateTime datumIngang,
            DateTime? datumEinde, string idKoi, bool? gaatNaarSchool, double uurprijs)
        {
            try
            {
                var request = new OpvangWijzigenRequest
                {
                    AantalUrenOpvang = aantalUrenOpvang,
                    BSN = bsn,
                    DatumIngang = datumIngang.ToString(GlobalAppSettings.Settings.DateFormat),
                    DatumEinde = datumEinde.HasValue ? datumEinde.Value.ToString(GlobalAppSettings.Settings.DateFormat) : null,
                    IdKoi = idKoi,
                    GaatNaarSchool = gaatNaarSchool,
                    Uurprijs = uurprijs,
                };

                var setOpvangResponse =
                    await RetryPolicy.ExecuteAsync(async () => await _dataService.SetOpvangAsync(request));

                // Same status handling as UpdateInkomen: a missing status becomes 0.
                return setOpvangResponse.StatusCode.GetValueOrDefault();
            }
            catch (ApiException e)
            {
                HandleException(e);

                return e.StatusCode;
            }
        }

        public async Task<HttpStatusCode> StopDoelgroep(string bsn, DateTime stopDatum)
        {
            try
            {
                var request = new DoelgroepStoppenRequest
                {
                    BSN = bsn,
                    DatumEindeDoelgroep = stopDatum.ToAppDateFormat()
                };

                var stopdoelgroepResponse = await RetryPolicy.ExecuteAsync(async () => await _dataService.StopDoelgroepAsync(request));

                return stopdoelgroepResponse.StatusCode.GetValueOrDefault();
            }
            catch (ApiException e)
            {
                HandleException(e);
                return e.StatusCode;
            }
        }

        public async Task<HttpStatusCode> StartDagtaken(string bsn, DateTime startDatum, List<string> dagtaken)
        {
            try
            {
                var request = new StartDagtakenRequest()
                {
                    BSN = bsn,
                    DatumIngangDagtaken = startDatum.ToAppDateFormat(),
                    DagtaakTypes = dagtaken
                };

                var startdagtakenResponse = await RetryPolicy.ExecuteAsync(async () => await _dataService.StartDagtakenAsync(request));
                return startdagtakenResponse.StatusCode.GetValueOrDefault();
            }
            catch (ApiException e)
            {
                HandleException(e);
                return e.StatusCode;
            }
        }

        public async Task<HttpStatusCode> StopDagtaken(string bsn, DateTime eindDatum)
        {
            try
            {
                var request = new StopDagtakenRequest()
                {
                    BSN = bsn,
                    DatumIngangEindeDagtaken = eindDatum.ToAppDateFormat(),
                };

                var stopDagtakenResponse = await RetryPolicy.ExecuteAsync(async () => await _dataService.StopDagtakenAsync(request));

                // A missing status becomes 0 here as well, and an ApiException returns its own
                // status after HandleException.
                return stopDagtakenResponse.StatusCode.GetValueOrDefault();
            }
            catch (ApiException e)
            {
                HandleException(e);
                return e.StatusCode;
            }
        }
    }
}
