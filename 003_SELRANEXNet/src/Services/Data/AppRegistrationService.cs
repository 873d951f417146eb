/*
 * Removes this app's backend registrations: all MAC registrations for the configured app id, and
 * the BAR registration. Both clients are created from AuthenticatedRestService.Instance as field
 * initializers when an instance is built, so settings must be loaded before the first Instance
 * access. An ApiException from either call goes to HandleException and is not rethrown; other
 * exceptions propagate. Reset drops the shared instance and both clients, so the next Instance
 * access builds fresh ones.
 */
using System;
using System.Threading.Tasks;

using SELRANEX.Net.Services.Backend;
using Plugin.DeviceInfo;

using Polly.Wrap;
using Xamarin.Essentials;
using SELRANEX.Net.Data.Models;

using SELRANEX.Net.Data.Models.Exceptions;

using SELRANEX.Net.Services.Backend.ApiModel.MAC;
using SELRANEX.Net.Configuration;
using SELRANEX.Net.Services.Backend.ApiModel.BAR;
using Microsoft.Extensions.DependencyInjection;
using Refit;
using SELRANEX.Net.Services.Backend.ApiModel.ARB;

namespace SELRANEX.Net.Services.Data
{
    public class AppRegistrationService : DataServiceBase
    {
        static AppRegistrationService _instance;

        private IMac _macDataService = AuthenticatedRestService.Instance.For<IMac>(
           GlobalAppSettings.Settings.MacEndpointUrl,
            $"{GlobalAppSettings.Settings.MacDatapowerUserName}:{GlobalAppSettings.Settings.MacDatapowerPassword}");

        /// <summary>
        /// The BAR client is created with a null credential string, unlike the MAC client.
        /// </summary>
        private IBar _barDataService = AuthenticatedRestService.Instance.For<IBar>(GlobalAppSettings.Settings.BarBaseUrl, null);

        public AppRegistrationService() { }

        public static AppRegistrationService Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new AppRegistrationService();
                }
                return _instance;
            }
        }

        public async Task DeleteAllMacRegistrations()
        {
            try
            {
                var request = new DeleteUserRequest
                {
                    AppId = GlobalAppSettings.Settings.MacAppId
                };

                // MAC deletion is a single attempt with no retry policy.
                await _macDataService.DeleteAllRegistrationsAsync(request);
            }
            catch (ApiException e)
            {
                HandleException(e);
            }
        }

        public async Task DeleteBarRegistration()
        {
            try
            {
                // BAR deletion runs through RetryPolicy, so only an ApiException that escapes the
                // policy reaches the catch below.
                await RetryPolicy.ExecuteAsync(async () => await _barDataService.DeleteRegistrationAsync());
            }
            catch (ApiException e)
            {
                HandleException(e);
            }
        }

        public override void Reset()
        {
            // A reference obtained before Reset keeps null clients, so callers should read
            // Instance again afterwards.
            _instance = null;
            _macDataService = null;
            _barDataService = null;
        }
    }
}
