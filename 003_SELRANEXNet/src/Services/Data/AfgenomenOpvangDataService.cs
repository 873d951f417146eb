/*
 * Fetches reported childcare-hours data from the MPO backend through an authenticated REST client
 * that is requested on every call with the MPO base URL and a "user:password" string from
 * GlobalAppSettings. Both calls check connectivity first and throw NoConnectionException when
 * offline, before any request is made. A successful year lookup is mapped with AutoMapper and
 * cached in AfgenomenOpvangGegevens until Reset clears it. Instance lazily builds one shared
 * object from the service container's IMapper and the shared AuthenticatedRestService.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;

using AutoMapper;

using SELRANEX.Net.Configuration;
using SELRANEX.Net.Data.Models;
using SELRANEX.Net.Data.Models.Exceptions;
using SELRANEX.Net.Data.Models.Toeslagen;
using SELRANEX.Net.Helpers;
using SELRANEX.Net.Services.Backend;
using SELRANEX.Net.Services.Backend.ApiModel.MAC;
using SELRANEX.Net.Services.Backend.ApiModel.MPO;

using Microsoft.Extensions.DependencyInjection;
using SELRANEX.Net.Services.Backend.ApiModel.ARB;

namespace SELRANEX.Net.Services.Data
{
    public class AfgenomenOpvangDataService : DataServiceBase
    {
        private readonly IMapper _mapper;
        private readonly AuthenticatedRestService _authenticatedRestService;

        static AfgenomenOpvangDataService _instance;
        public AfgenomenOpvangDataService(IMapper mapper, AuthenticatedRestService authenticatedRestService)
        {
            this._mapper = mapper;
            this._authenticatedRestService = authenticatedRestService;
        }

        /// <summary>
        /// The first access resolves IMapper from ServiceContainer.ServiceProvider, and later
        /// accesses return that same object, separate from any instance built directly with the
        /// constructor.
        /// </summary>
        public static AfgenomenOpvangDataService Instance => _instance ??= new AfgenomenOpvangDataService(ServiceContainer.ServiceProvider.GetService<IMapper>(), AuthenticatedRestService.Instance);

        /// <summary>
        /// Holds the last successfully mapped result of GetAfgenomenOpvangAsync; a later failing
        /// call leaves the previous value in place, and only Reset or an outside assignment clears
        /// it.
        /// </summary>
        public AfgenomenOpvangGegevensModel AfgenomenOpvangGegevens { get; set; }

        /// <summary>
        /// Asks MPO whether the user takes part in the pilot of the reported childcare hours.
        /// </summary>
        public async Task<bool> IsPilotDeelnemerAsync()
        {
            if (!ConnectivityHelper.IsConnectedToInternet())
            {
                throw new NoConnectionException("No internet connectivity");
            }

            var response = await _authenticatedRestService.For<IAfgenomenOpvangGegevens>(
                GlobalAppSettings.Settings.MPOBaseUrl,
                $"{GlobalAppSettings.Settings.MPODataPowerUserName}:{GlobalAppSettings.Settings.MPODataPowerPassword}").GetIsDeelnemerPilotAsync();
            // A 401 becomes UnauthorizedAccessException before the general success check, so
            // callers can tell it apart from other failures.
            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                throw new UnauthorizedAccessException();
            }

            // On success the deserialized boolean is returned as is; any other non-success status
            // throws a plain Exception whose message carries the status code.
            return response.IsSuccessStatusCode ? response.Content : throw new Exception($"API returned StatusCode: {response.StatusCode}");
        }

        /// <summary>
        /// Get KOO data for soelection year
        /// </summary>
        public async Task<AfgenomenOpvangGegevensModel> GetAfgenomenOpvangAsync(int year)
        {
            if (!ConnectivityHelper.IsConnectedToInternet())
            {
                throw new NoConnectionException("No internet connectivity");
            }

            // Every exception inside, including the ones thrown on purpose for 404 and 401, passes
            // through HandleException and is then rethrown.
            try
            {
                var response = await _authenticatedRestService.For<IAfgenomenOpvangGegevens>(
                    GlobalAppSettings.Settings.MPOBaseUrl,
                    $"{GlobalAppSettings.Settings.MPODataPowerUserName}:{GlobalAppSettings.Settings.MPODataPowerPassword}").GetAfgenomenUrenAsync(year);

                switch (response.StatusCode)
                {
                    case HttpStatusCode.OK:
                        // A 200 with null content does not return here; it breaks out of the
                        // switch and ends in the error branch below.
                        if (response.Content != null)
                        {
                            AfgenomenOpvangGegevens = _mapper.Map<AfgenomenUren, AfgenomenOpvangGegevensModel>(response.Content);
                            return AfgenomenOpvangGegevens;
                        }
                        break;
                    // A 404 is reported as KeyNotFoundException, a distinct type from the generic
                    // failures further down.
                    case HttpStatusCode.NotFound:
                        throw new KeyNotFoundException();
                    case HttpStatusCode.Unauthorized:
                        throw new UnauthorizedAccessException();
                }

                // Reached for statuses other than 200, 404 and 401, and for a 200 without content;
                // the client-reported error message and inner exception are preferred over the
                // bare status code.
                if (response.Error != null)
                {
                    throw new Exception(response.Error.Message, response.Error.InnerException);
                }
                else
                {
                    throw new Exception($"API returned StatusCode: {response.StatusCode}");
                }
            }
            catch (Exception e)
            {
                HandleException(e);
                // A bare throw keeps the original exception and its stack trace after
                // HandleException has run.
                throw;
            }
        }

        /// <summary>
        /// Clears only the cached data; the shared instance, the mapper and the REST service stay
        /// as they are.
        /// </summary>
        public override void Reset()
        {
            AfgenomenOpvangGegevens = null;
        }
    }
}
