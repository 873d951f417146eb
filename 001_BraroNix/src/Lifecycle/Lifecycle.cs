/*
 * Asks a lifecycle service whether the app version is current and opens the app's store page.
 * UpdateCheckAsync validates the app code and builds a one-off HTTP client with a 5-second
 * timeout. RequestUpdateStatusFromMnsAsync uses that client to post the app name, version, OS
 * version and platform code to the environment's configured endpoint, then returns the parsed
 * response. SSL failures become a synthesized Force response and other failures become null.
 * OpenInternalAppStoreAsync uses an external catalogue URL on iOS and a store listing elsewhere.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using BraroNix.Configuration;
using BraroNix.Network;
using BraroNix.Network.Shared;
using BraroNix.SystemInfo;
using Newtonsoft.Json;
using Xamarin.Essentials;

namespace BraroNix.Lifecycle
{
    /// <summary>
    /// Provides access to the 'Mijn Lifecycle [Update Check]' API.
    /// </summary>
    public static class Lifecycle
    {
        /// <summary>
        /// Task that requests the 'Is this version up to date' endpoint.
        /// </summary>
        /// <param name="appCode">Application setting</param>
        /// <param name="targetEnvironment">Target Environment setting</param>
        /// <param name="appVersion">The app version.</param>
        /// <returns>[RESULT: OK: Mns2LifecycleResponse ERROR: null]</returns>
        public static Task<Mns2LifecycleResponse> UpdateCheckAsync(string appCode, TargetEnvironment targetEnvironment, string appVersion = "")
        {
            if (string.IsNullOrEmpty(appCode))
            {
                throw new ArgumentNullException(nameof(appCode));
            }

            // An Undefined environment falls back to the Tst configuration.
            targetEnvironment = targetEnvironment == TargetEnvironment.Undefined ? TargetEnvironment.Tst : targetEnvironment;
            // The 5-second timeout is set on the object DeepCopy returns, not on
            // BraroNix.InternalNetworkConfiguration itself, and the resulting client serves only
            // this request.
            var internalNetworkConfiguration = BraroNix.InternalNetworkConfiguration.DeepCopy();
            internalNetworkConfiguration.Timeout = TimeSpan.FromSeconds(5);
            var httpClient = Network.Network.CreateHttpClient(internalNetworkConfiguration);
            return RequestUpdateStatusFromMnsAsync(appCode, targetEnvironment, appVersion, httpClient);
        }

        private static async Task<Mns2LifecycleResponse> RequestUpdateStatusFromMnsAsync(string appCode, TargetEnvironment targetEnvironment, string appVersion, HttpClient httpClient = null)
        {
            var configuration = Configuration.Configuration.GetConfiguration(targetEnvironment);
            // UrlBuilder.Combine trims slashes at both ends of each part and drops empty parts, so
            // "host/" and "/path" give "host/path".
            var endpoint = UrlBuilder.Combine(configuration.MnsHostLifecycle, configuration.MnsLifecycleUpdateCheckUrl);

            // An empty appVersion is replaced by the running app's version string; Platform is 1
            // on Android and 2 on every other platform.
            var requestModel = new Mns2LifecycleRequest
            {
                ApplicationName = appCode,
                ApplicationVersion = string.IsNullOrEmpty(appVersion) ? SystemInfo.SystemInfo.AppVersionString : appVersion,
                OsVersion = SystemInfo.SystemInfo.OsVersionString,
                Platform = SystemInfo.SystemInfo.Platform == SystemInfo.Platform.Android
                    ? 1
                    : 2
            };

            // The shared BraroNix.InternalHttpClient is used only when no client is passed;
            // UpdateCheckAsync always supplies its own.
            var networkResponse = await Network.Network.PostAsync<Mns2LifecycleResponse>(
                endpoint,
                requestModel,
                configuration.LifecycleDataPower,
                customHttpClient: httpClient ?? BraroNix.InternalHttpClient);

            // Take the SSLFailure into account first.
            if (!networkResponse.IsSuccess)
            {
                // An SSL failure is returned not as null but as a synthesized Force response whose
                // LatestVersion is the running version, with a user message chosen by whether the
                // failure came from expired pins.
                if (networkResponse.IsSSLFailure)
                {
                    Logging.Logging.InternalLog(Logging.LogLevel.Error,
                        $"Failed getting Mns2Lifecycle with message '{networkResponse?.ErrorMessage}' and exception '{networkResponse?.Exception?.Message}', IsPinningConfigurationExpired: {networkResponse.IsSSLFailureBecauseOfExpiredPins}");
                    return new Mns2LifecycleResponse
                    {
                        Status = Mns2Status.Force,
                        // Always set the latest app version to the current app version, as the current version is the only working app version.
                        LatestVersion = SystemInfo.SystemInfo.AppVersion.ToString(),
                        Message = networkResponse.IsSSLFailureBecauseOfExpiredPins ?
                            "Beveiliging van de verbinding kan niet gecontroleerd worden met deze versie van de app. Controleer of er een update van de app beschikbaar is in de store. Als er geen update beschikbaar is kan de app niet meer gebruikt worden." :
                            "Er is een onveilige verbinding geconstateerd. Gebruik een veilige verbinding zoals 4G of kijk of er een update van de app in de store staat.",
                    };
                }

                Logging.Logging.InternalLog(Logging.LogLevel.Error,
                    $"Failed getting Mns2Lifecycle with message '{networkResponse?.ErrorMessage}' and exception '{networkResponse?.Exception?.Message}'");
                // Any other failure yields null, so callers must check the result for null.
                return null;
            }

            return networkResponse.Result;
        }

        /// <summary>
        /// Opens the platform specific internal app store where the app can be installed/updated.
        /// </summary>
        /// <returns></returns>
        public static async Task OpenInternalAppStoreAsync()
        {
            // iOS opens the catalogue page in the external browser; every other platform opens
            // this package's store listing through the StoreReview plugin.
            if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                await Browser.OpenAsync(GetInternalAppStoreUriString(), BrowserLaunchMode.External);
            }
            else
            {
                Plugin.StoreReview.CrossStoreReview.Current.OpenStoreListing(AppInfo.PackageName);
            }
        }

        private static string GetInternalAppStoreUriString()
        {
            // When managed app configuration supplies a non-blank DboDeviceToken, the URL embeds
            // that token and the package name; otherwise a fixed store URL is returned.
            if (AppConfig.AppConfig.IsAvailable &&
                AppConfig.AppConfig.TryGetValue("DboDeviceToken", out var dboDeviceToken) && !string.IsNullOrWhiteSpace(dboDeviceToken))
            {
                return $"https://start.appcatalog.example/Catalog/ViewCatalog/{dboDeviceToken}/Apple?id={AppInfo.PackageName}&type=Internal";
            }

            return "https://mdm.appstore.example/mifs/asfV3x/appstore?clientid=YOUR_CLIENT_ID&VSPVER=10.4.0.3";
        }
    }

    internal class Mns2LifecycleRequest
    {
        [JsonProperty("applicationName")]
        public string ApplicationName { get; set; }
        [JsonProperty("applicationVersion")]
        public string ApplicationVersion { get; set; }
        [JsonProperty("osVersion")]
        public string OsVersion { get; set; }
        [JsonProperty("platform")]
        public int Platform { get; set; }
    }
    
    /// <summary>
    /// Status is read from the JSON field "type". The "message" and "Message" fields differ only in
    /// case, and Json.NET matches exact case first, so they fill Message and ErrorMessage
    /// separately.
    /// </summary>
    public class Mns2LifecycleResponse
    {
        [JsonProperty("type")] 
        public Mns2Status Status { get; set; }
        [JsonProperty("latestVersion")]
        public string LatestVersion { get; set; }
        [JsonProperty("message")]
        public string Message { get; set; }
        [JsonProperty("Message")]
        public string ErrorMessage { get; set; }
    }
}
