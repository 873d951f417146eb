/*
 * Builds Refit clients for backend interfaces, each on a fresh HttpClient. For<T> adds a Basic
 * AppAuthorization header, taken either from the configured user name and password or from a
 * string the caller passes. It also adds a User-Agent on mobile platforms and sets the base
 * address. The default HttpClient factory plugs in TokenAuthenticationHandler, which writes a
 * Bearer access token onto each request as it is sent. JSON bodies use camelCase property names.
 * CreateHttpClient can be replaced to supply a different client.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using BraroNix.Network;
using SELRANEX.Net.Configuration;
using SELRANEX.Net.Helpers;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Serialization;
using Refit;
using Newtonsoft.Json;
using Xamarin.Essentials;

namespace SELRANEX.Net.Services.Backend
{
    public class AuthenticatedRestService
    {
        private static AuthenticatedRestService _instance;

        /// <summary>
        /// Resolves TokenAuthenticationHandler's IAuthenticationService from
        /// ServiceContainer.ServiceProvider on each call, so the provider must be set before the
        /// first For call.
        /// </summary>
        public Func<HttpClient> CreateHttpClient { get; set; } = () => Network.CreateHttpClient(null, ActivatorUtilities.CreateInstance<TokenAuthenticationHandler>(ServiceContainer.ServiceProvider));

        public AuthenticatedRestService()
        {
        }

        /// <summary>
        /// Created on the first read; later reads return the same object.
        /// </summary>
        public static AuthenticatedRestService Instance =>
            _instance ?? (_instance = new AuthenticatedRestService());

        public T For<T>(string hostUrl, string authentication = null)
        {
            var client = CreateHttpClient();

            // With both settings empty this string is ":" (length 1), which the check below treats
            // as no credentials, so no header is added.
            var authenticationString = $"{GlobalAppSettings.Settings.AagDataPowerUserName}:{GlobalAppSettings.Settings.AagDataPowerPassword}";
            if (!string.IsNullOrWhiteSpace(authentication))
            {
                authenticationString = authentication;
            }
            if (authenticationString.Length > 1)
            {
                // Standard Basic encoding of the UTF-8 bytes, for example "a:b" becomes "YTpi".
                var authToken = Convert.ToBase64String(Encoding.UTF8.GetBytes(authenticationString));
                client.DefaultRequestHeaders.Add("AppAuthorization", "Basic " + authToken);
            }

            if (PlatformHelper.IsMobilePlatform())
            {
                // TryAddWithoutValidation skips the header grammar check that Add performs, so
                // platform strings that break that grammar do not throw.
                client.DefaultRequestHeaders.TryAddWithoutValidation("User-Agent",
                    $"{AppInfo.PackageName}/{AppInfo.VersionString} ({DeviceInfo.DeviceType}; {DeviceInfo.Platform})");
            }

            // hostUrl must be an absolute URI, or the Uri constructor throws before any client is
            // returned.
            client.BaseAddress = new Uri(hostUrl);

            return RestService.For<T>(client,
                new RefitSettings(new NewtonsoftJsonContentSerializer(
                    new JsonSerializerSettings
                    {
                        ContractResolver = new CamelCasePropertyNamesContractResolver()
                    }))
                {
                    // A failed send surfaces as its own HttpRequestException (which RetryPolicy
                    // retries), not wrapped into an ApiRequestException or an ApiResponse.
                    TransportExceptionFactory = (request, exception, cancellationToken) => exception
                });
        }

        internal class TokenAuthenticationHandler : DelegatingHandler
        {
            private readonly IAuthenticationService _authenticationService;

            public TokenAuthenticationHandler(IAuthenticationService authenticationService, HttpMessageHandler innerHandler = null) : base(innerHandler ?? Network.CreateHttpMessageHandler())
            {
                _authenticationService = authenticationService;
            }

            protected override System.Threading.Tasks.Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                if (_authenticationService is MockAuthenticationService)
                {
                    request.Headers.Add("X-Toeslagen-Bsn", GlobalAppSettings.Settings.CurrentBSN);
                }
                // The header is set again on every send, so each request, including each retried
                // one, carries the token the authentication service returns at that moment.
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", GetToken());

                return base.SendAsync(request, cancellationToken);
            }

            private string GetToken()
            {
                // Runs the async token fetch on the thread pool and blocks until it finishes,
                // because SendAsync sets the header synchronously before delegating. A failure in
                // GetAccessToken arrives wrapped in an AggregateException.
                return System.Threading.Tasks.Task.Run(_authenticationService.GetAccessToken).Result;
            }
        }
    }
}
