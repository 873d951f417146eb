using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using BraroNix.Internal;
using BraroNix.Logging;
using BraroNix.Network.Shared.Android;
using BraroNix.SystemInfo;
using Newtonsoft.Json;

namespace BraroNix.Network
{
    public static class Network
    {
        static HttpClient _defaultHttpClient;
        public static HttpClient DefaultHttpClient
        {
            // Throws if the library has not been initialised yet, instead of handing out a null
            // client.
            get => InternalHelpers.ReturnValueOrThrowIfNotInitialized(typeof(BraroNix), _defaultHttpClient, _defaultHttpClient);
            internal set => _defaultHttpClient = value;
        }


        static HttpMessageHandler _defaultHttpMessageHandler;
        public static HttpMessageHandler DefaultHttpMessageHandler
        {
            // This is the handler whose cookies RemoveCookies and GetCookies use when no custom
            // handler is passed.
            get => InternalHelpers.ReturnValueOrThrowIfNotInitialized(typeof(BraroNix), _defaultHttpMessageHandler, _defaultHttpMessageHandler);
            internal set => _defaultHttpMessageHandler = value;
        }


        static NetworkConfiguration _defaultNetworkConfiguration;
        public static NetworkConfiguration DefaultNetworkConfiguration
        {
            // Both CreateHttpClient and CreateHttpMessageHandler read this getter when given null,
            // so they also throw before initialisation.
            get => InternalHelpers.ReturnValueOrThrowIfNotInitialized(typeof(BraroNix), _defaultNetworkConfiguration, _defaultNetworkConfiguration);
            internal set => _defaultNetworkConfiguration = value;
        }


        /// <summary>
        /// Create an native HTTP client
        /// </summary>
        /// <param name="networkConfiguration">The <see cref="NetworkConfiguration"/> to use with the HTTP client. The default value is <code>null</code>, which causes the <code>DefaultNetworkConfiguration</code> to be used.</param>
        /// <param name="httpMessageHandler">An <see cref="HttpMessageHandler"/> that should be used by the HTTP client. Only the static methods are accesible, do not instantiate a non-static HTTP message handler. The default value is <code>null</code>, which causes the default native HTTP message handler to be used.</param>
        public static HttpClient CreateHttpClient(NetworkConfiguration networkConfiguration = null, HttpMessageHandler httpMessageHandler = null)
        {
            // Resolved before the handler is built, so the client timeout and the redirect setting
            // come from the same configuration.
            networkConfiguration = networkConfiguration ?? DefaultNetworkConfiguration;

            // A caller-supplied handler is used as given, so AllowAutoRedirect from the
            // configuration is not applied to it. Only the timeout still comes from the
            // configuration.
            var httpClient = new HttpClient(httpMessageHandler ?? CreateHttpMessageHandler(networkConfiguration))
            {
                Timeout = networkConfiguration.Timeout
            };
            // TryAddWithoutValidation is used so a user agent string that does not parse as a
            // product token cannot throw.
            httpClient.DefaultRequestHeaders.TryAddWithoutValidation("User-Agent", SystemInfo.SystemInfo.UserAgent);

            // Sent on every client whatever DisableCaching is set to, because that flag is never
            // read here.
            httpClient.DefaultRequestHeaders.TryAddWithoutValidation("Cache-Control", "no-cache, no-store");

            return httpClient;
        }

        /// <summary>
        /// Create an native <see cref="HttpMessageHandler"/>
        /// </summary>
        /// <param name="networkConfiguration">The <see cref="NetworkConfiguration"/> to use with the <see cref="HttpMessageHandler"/>. The default value is <code>null</code>, which causes the <code>DefaultNetworkConfiguration</code> to be used.</param>
        /// <returns>A native HTTP message handler that should be used by the HTTP client. Only the static methods are accesible, do not instantiate a non-static HTTP message handler.</returns>
        public static HttpMessageHandler CreateHttpMessageHandler(NetworkConfiguration networkConfiguration = null)
        {
            networkConfiguration = networkConfiguration ?? DefaultNetworkConfiguration;

            var httpMessageHandler = GetHttpMessageHandler(networkConfiguration);

            return httpMessageHandler;
        }

        /// <summary>
        /// Update the default <see cref="NetworkConfiguration"/> object. The <see cref="DefaultHttpClient"/> is updated, too, and should be used accordingly for future requests.
        /// </summary>
        /// <param name="networkConfiguration">The updated <see cref="NetworkConfiguration"/> to use as the <code>DefaultNetworkConfiguration</code> and be applied to the <code>DefaultHttpClient</code>.</param>
        public static void UpdateDefaultNetworkConfiguration(NetworkConfiguration networkConfiguration)
        {
            // Checked first so a null argument leaves the handler, the client timeout and the
            // stored default all unchanged.
            if (networkConfiguration is null)
            {
                throw new ArgumentNullException(nameof(networkConfiguration));
            }

            // Changes the existing default handler in place rather than building a new one, so
            // DefaultHttpClient keeps using the same handler and cookie container.
            UpdateDefaultNetworkConfigurationForNativeHandler(networkConfiguration);

            // HttpClient refuses a new Timeout once it has sent its first request, so a new default
            // client on the same handler takes the new timeout.
            DefaultHttpClient = CreateHttpClient(networkConfiguration, DefaultHttpMessageHandler);

            // Assigned last, so it is only stored once the handler and the client accepted the new
            // settings.
            DefaultNetworkConfiguration = networkConfiguration;
        }

        /// <summary>
        /// Removes cookies
        /// </summary>
        /// <param name="url">The URL to use to find cookies for removal. If no uri is specifed, all cookies will be removed from the associated CookieContainer. The default is <code>null</code></param>
        /// <param name="cookieName">The name of the specific cookie to remove. If no name is specifed, all cookies matching the specifed uri will be removed. The default is <code>null</code></param>
        /// <param name="customHttpMessageHandler">The HtpMessageHandler from which to remove the cookies. If <code>null</code> the cookies will be removed from the HttpClient using the default handler.</param>
        /// <returns>The number of cookies removed, or 0 if there is no CookieContainer associated with the platform handler</returns>
        public static int RemoveCookies(string url = null, string cookieName = null, HttpMessageHandler customHttpMessageHandler = null)
        {
            // Returns 0 when the handler is not an AndroidMessageHandler, and also when all
            // cookies were cleared because url was null.
            return RemoveNativeCookies(url, cookieName, customHttpMessageHandler);
        }

        /// <summary>
        /// Get cookies
        /// </summary>
        /// <param name="url">The URL to use to find cookies. The default is <code>null</code></param>
        /// <param name="cookieName">The name of the specific cookie to find. If no name is specifed, all cookies matching the specifed uri are returned. The default is <code>null</code></param>
        /// <param name="customHttpMessageHandler">The HtpMessageHandler to fetch the cookies from. If <code>null</code> the cookies will be fetched from the HttpClient using the default handler.</param>
        /// <returns>A <see cref="IList{Cookie}"/> containing the <see cref="Cookie"/> for the HTTP client.</returns>
        public static IList<Cookie> GetCookies(string url, string cookieName = null, HttpMessageHandler customHttpMessageHandler = null)
        {
            // url is required. A null url makes the Uri constructor throw instead of returning
            // every cookie.
            return GetNativeCookies(url, cookieName, customHttpMessageHandler);
        }

        #region Network Requests

        /// <summary>
        /// Performs an asynchronous HTTP GET request and returns the response as a deserialized object of type T within the NetworkResponse object
        /// </summary>
        /// <param name="url">The request URL as string</param>
        /// <param name="appAuthorizationUsernameAndPassword">String containing the app username and password, separated by a colon, e.g. USERNAME:PASSWORD . Used for the authorization header value. The default is <code>null</code></param>
        /// <param name="authorizationUsernameAndPassword">String containing the username and password, separated by a colon, e.g. USERNAME:PASSWORD . Used for the authorization header value alongside the appAuthorization if specified. The default is <code>null</code></param>
        /// <param name="headers">A dictionary of headers to add to the request</param>
        /// <param name="customHttpClient">A custom <see cref="HttpClient"/> to use instead of the default. The default is <code>null</code></param>
        /// <param name="jsonSerializerSettings">The default <see cref="JsonSerializerSettings"/>. Will redefine the settings done at app level. The default is <code>null</code></param>
        /// <typeparam name="T">The type of data expected back from the request. If the response contains mutliple models, an object containing all of those types must be passed.</typeparam>
        /// <returns>NetworkResponse<T>The response from the request combined with some additional properties in a json format</returns>
        public static Task<NetworkResponse<T>> GetAsync<T>(string url, string appAuthorizationUsernameAndPassword = null, string authorizationUsernameAndPassword = null, IDictionary<string, string> headers = null, HttpClient customHttpClient = null, JsonSerializerSettings jsonSerializerSettings = null) =>
            NetworkHelper.NetworkRequestAsync<T>(HttpMethod.Get, url, null, appAuthorizationUsernameAndPassword, authorizationUsernameAndPassword, headers, customHttpClient, jsonSerializerSettings);

        /// <summary>
        /// Performs an asynchronous HTTP POST request and returns the response as a deserialized object of type T within the NetworkResponse object
        /// </summary>
        /// <param name="url">The request URL as string.</param>
        /// <param name="body">The request body.</param>
        /// <param name="appAuthorizationUsernameAndPassword">String containing the app username and password, separated by a colon, e.g. USERNAME:PASSWORD . Used for the authorization header value. The default is <code>null</code></param>
        /// <param name="authorizationUsernameAndPassword">String containing the username and password, separated by a colon, e.g. USERNAME:PASSWORD . Used for the authorization header value alongside the appAuthorization if specified. The default is <code>null</code></param>
        /// <param name="headers">A dictionary of headers to add to the request</param>
        /// <param name="customHttpClient">A custom <see cref="HttpClient"/> to use instead of the default. The default is <code>null</code></param>
        /// <param name="jsonSerializerSettings">The default <see cref="JsonSerializerSettings"/>. Will redefine the settings done at app level. The default is <code>null</code></param>
        /// <typeparam name="T">The type of data expected back from the request. If the response contains mutliple models, an object containing all of those types must be passed.</typeparam>
        /// <returns>NetworkResponse<T>The response from the request combined with some additional properties.</returns>
        public static Task<NetworkResponse<T>> PostAsync<T>(string url, object body, string appAuthorizationUsernameAndPassword = null, string authorizationUsernameAndPassword = null, IDictionary<string, string> headers = null, HttpClient customHttpClient = null, JsonSerializerSettings jsonSerializerSettings = null) =>
            NetworkHelper.NetworkRequestAsync<T>(HttpMethod.Post, url, body, appAuthorizationUsernameAndPassword, authorizationUsernameAndPassword, headers, customHttpClient, jsonSerializerSettings);

        /// <summary>
        /// Performs an asynchronous HTTP PUT request and returns the response as a deserialized object of type T within the NetworkResponse object
        /// </summary>
        /// <param name="url">The request URL as string.</param>
        /// <param name="body">The request body.</param>
        /// <param name="appAuthorizationUsernameAndPassword">String containing the app username and password, separated by a colon, e.g. USERNAME:PASSWORD . Used for the authorization header value. The default is <code>null</code></param>
        /// <param name="authorizationUsernameAndPassword">String containing the username and password, separated by a colon, e.g. USERNAME:PASSWORD . Used for the authorization header value alongside the appAuthorization if specified. The default is <code>null</code></param>
        /// <param name="headers">A dictionary of headers to add to the request</param>
        /// <param name="customHttpClient">A custom <see cref="HttpClient"/> to use instead of the default. The default is <code>null</code></param>
        /// <param name="jsonSerializerSettings">The default <see cref="JsonSerializerSettings"/>. Will redefine the settings done at app level. The default is <code>null</code></param>
        /// <typeparam name="T">The type of data expected back from the request. If the response contains mutliple models, an object containing all of those types must be passed.</typeparam>
        /// <returns>NetworkResponse<T>The response from the request combined with some additional properties.</returns>
        public static Task<NetworkResponse<T>> PutAsync<T>(string url, object body, string appAuthorizationUsernameAndPassword = null, string authorizationUsernameAndPassword = null, IDictionary<string, string> headers = null, HttpClient customHttpClient = null, JsonSerializerSettings jsonSerializerSettings = null) =>
            NetworkHelper.NetworkRequestAsync<T>(HttpMethod.Put, url, body, appAuthorizationUsernameAndPassword, authorizationUsernameAndPassword, headers, customHttpClient, jsonSerializerSettings);

        /// <summary>
        /// Performs an asynchronous HTTP DELETE request and returns the response as a deserialized object of type T within the NetworkResponse object
        /// </summary>
        /// <param name="url">The request URL as string.</param>
        /// <param name="body">The request body.</param>
        /// <param name="appAuthorizationUsernameAndPassword">String containing the app username and password, separated by a colon, e.g. USERNAME:PASSWORD . Used for the authorization header value. The default is <code>null</code></param>
        /// <param name="authorizationUsernameAndPassword">String containing the username and password, separated by a colon, e.g. USERNAME:PASSWORD . Used for the authorization header value alongside the appAuthorization if specified. The default is <code>null</code></param>
        /// <param name="headers">A dictionary of headers to add to the request</param>
        /// <param name="customHttpClient">A custom <see cref="HttpClient"/> to use instead of the default. The default is <code>null</code></param>
        /// <param name="jsonSerializerSettings">The default <see cref="JsonSerializerSettings"/>. Will redefine the settings done at app level. The default is <code>null</code></param>
        /// <typeparam name="T">The type of data expected back from the request. If the response contains mutliple models, an object containing all of those types must be passed.</typeparam>
        /// <returns>NetworkResponse<T>The response from the request combined with some additional properties.</returns>
        public static Task<NetworkResponse<T>> DeleteAsync<T>(string url, object body, string appAuthorizationUsernameAndPassword = null, string authorizationUsernameAndPassword = null, IDictionary<string, string> headers = null, HttpClient customHttpClient = null, JsonSerializerSettings jsonSerializerSettings = null) =>
            NetworkHelper.NetworkRequestAsync<T>(HttpMethod.Delete, url, body, appAuthorizationUsernameAndPassword, authorizationUsernameAndPassword, headers, customHttpClient, jsonSerializerSettings);

        #endregion

        #region Assert Methods
       
        /// <summary>
        /// Tests the working of the pinning by attempting to send a request to a server different than the servers configured in the pinning.
        /// </summary>
        public static async Task<bool> IsPinningWorkingAsync()
        {
            // Sends the request through the internal client to the configured pinning domain. That
            // client is expected to reject it, so a failed request counts as proof that pinning
            // works.
            var response = await GetAsync<string>("https://" + BraroNix.SSLPinningDomain, customHttpClient: BraroNix.InternalHttpClient);
            // Any failure counts as success, including no network at all, so a true result does
            // not on its own prove that pinning rejected the certificate.
            return !response.IsSuccess;
        }
        #endregion

        static HttpMessageHandler GetHttpMessageHandler(NetworkConfiguration networkConfiguration)
        {
            // A new handler is made on every call, so each client built without a custom handler
            // gets its own cookie container.
            var androidMessageHandler = new ObritecAndroidMessageHandler { AllowAutoRedirect = networkConfiguration.AllowAutoRedirect };
            return androidMessageHandler;
        }

        static void UpdateDefaultNetworkConfigurationForNativeHandler(NetworkConfiguration networkConfiguration)
        {
            // Only an AndroidMessageHandler can be updated. For any other default handler the
            // redirect change is silently ignored.
            if (DefaultHttpMessageHandler is Xamarin.Android.Net.AndroidMessageHandler nativeHandler)
            {
                nativeHandler.AllowAutoRedirect = networkConfiguration.AllowAutoRedirect;
            }
        }

        static int RemoveNativeCookies(string url = null, string name = null, HttpMessageHandler customHttpMessageHandler = null)
        {
            // A custom handler that is not an AndroidMessageHandler gives null here, and the
            // method then removes nothing.
            var nativeHandler = customHttpMessageHandler is null ? DefaultHttpMessageHandler as Xamarin.Android.Net.AndroidMessageHandler : customHttpMessageHandler as Xamarin.Android.Net.AndroidMessageHandler;

            if (nativeHandler is null)
            {
                return 0;
            }

            if (url is null)
            {
                // Replacing the container drops every cookie at once. The count of removed cookies
                // is not known, so 0 is returned even if cookies were cleared.
                nativeHandler.CookieContainer = new CookieContainer();
                return 0;
            }

            // Only cookies that would be sent to this URI are returned. A malformed url throws
            // UriFormatException to the caller.
            var cookies = nativeHandler.CookieContainer.GetCookies(new Uri(url));

            if (cookies is null)
            {
                return 0;
            }

            if (name != null)
            {
                try
                {
                    // The CookieCollection indexer by name returns null when the cookie is
                    // missing. The resulting NullReferenceException is what the catch treats as
                    // "not found".
                    cookies[name].Expired = true;
                    Logging.Logging.Log(LogLevel.Info, $"Cookie with name '{name}' was deleted.");
                    // Setting Expired on the returned Cookie removes it from the container the
                    // next time cookies are read.
                    return 1;
                }
                catch
                {
                    Logging.Logging.Log(LogLevel.Info, $"Cookie with name '{name}' was not found.");
                    return 0;
                }
            }
            else
            {
                var count = 0;

                // The loop indexes a snapshot collection, so expiring cookies does not shift the
                // indices during the loop.
                for (var i = 0; i < cookies.Count; i++)
                {
                    try
                    {
                        var cookie = cookies[i];
                        cookie.Expired = true;
                        Logging.Logging.Log(LogLevel.Info, $"Cookie with name '{cookie.Name}' was deleted.");
                        count++;
                    }
                    catch (Exception e)
                    {
                        // A failure on one cookie is logged and skipped, so the returned count
                        // only covers cookies that were actually expired.
                        Logging.Logging.Log(LogLevel.Info, $"Exception removing the cookie at index {i}, with message: {e.Message}.");
                    }
                }

                return count;
            }
        }

        static IList<Cookie> GetNativeCookies(string url, string name = null, HttpMessageHandler customHttpMessageHandler = null)
        {
            var cookiesList = new List<Cookie>();

            // Same handler choice as in RemoveNativeCookies. A handler of any other type gives an
            // empty list, not an exception.
            var nativeHandler = customHttpMessageHandler is null ? DefaultHttpMessageHandler as Xamarin.Android.Net.AndroidMessageHandler : customHttpMessageHandler as Xamarin.Android.Net.AndroidMessageHandler;

            if (nativeHandler is null)
            {
                return cookiesList;
            }

            // A malformed or null url throws here, before any fallback to an empty list.
            var cookies = nativeHandler.CookieContainer.GetCookies(new Uri(url));

            if (cookies is null)
            {
                return cookiesList;
            }

            if (name != null)
            {
                try
                {
                    // This indexer gives null rather than throwing for a missing name, so the
                    // result can be a one-item list holding null.
                    return new List<Cookie>
            {
                        cookies[name]
            };
                }
                catch
                {
                    return cookiesList;
                }
            }
            else
            {
                for (var i = 0; i < cookies.Count; i++)
                {
                    try
                    {
                        var cookie = cookies[i];
                        cookiesList.Add(cookie);
                    }
                    catch (Exception e)
                    {
                        // The log text says "removing", but this loop only reads cookies. Failures
                        // are skipped and do not end the loop.
                        Logging.Logging.Log(LogLevel.Info, $"Exception removing the cookie at index {i}, with message: {e.Message}.");
                    }
                }

                return cookiesList;
            }
        }
    }
}
