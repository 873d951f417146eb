/*
 * Sets up the dependency-injection container and runs the Xamarin.Forms application lifecycle on
 * top of it. ServiceContainer registers services into a collection supplied by the caller, builds
 * a root provider, and publishes a scoped provider through a static property that Resolve reads.
 * The App constructor must run RegisterServices before anything is resolved; it then loads
 * settings, applies the theme and builds BusinessLogic from the scoped provider. The lifecycle
 * overrides start analytics and the pin server, check notification permission and forward to
 * BusinessLogic, and incoming app links are routed by their last path segment to registration
 * completion or error.
 */
using BraroNix;
using BraroNix.Analytics;
using AutoMapper;
using Microsoft.Extensions.DependencyInjection;
#nullable enable
namespace SELRANEX.NetRefitInternalGenerated
{
    /// <summary>
    /// Marker attribute with no behaviour of its own that can be placed on nearly any kind of
    /// member; its two public fields are plain flags stored on the attribute instance.
    /// </summary>
    [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
    [global::System.AttributeUsage(global::System.AttributeTargets.Class | global::System.AttributeTargets.Struct | global::System.AttributeTargets.Enum | global::System.AttributeTargets.Constructor | global::System.AttributeTargets.Method | global::System.AttributeTargets.Property | global::System.AttributeTargets.Field | global::System.AttributeTargets.Event | global::System.AttributeTargets.Interface | global::System.AttributeTargets.Delegate)]
    internal sealed class PreserveAttribute : global::System.Attribute
    {
        public bool AllMembers;
        public bool Conditional;
    }
}

namespace SELRANEX.Net
{
    /// <summary>
    /// Satisfies the ILogger contract while discarding every entry, because LogEntry has an empty
    /// body.
    /// </summary>
    public class Logger : global::BraroNix.Logging.ILogger
    {
        public void LogEntry(string formattedLogEntry, string originalLogEntry, global::BraroNix.Logging.LogLevel logLevel)
        {
        }
    }
    /// <summary>
    /// Holds the container in static state, so RegisterServices must run before Resolve or
    /// ResetScope; until then both provider fields are null and any call through them throws.
    /// </summary>
    public static class ServiceContainer
    {
        /// <summary>
        /// This is the current scope's provider, not the root, and ResetScope overwrites it each
        /// time it runs.
        /// </summary>
        public static global::System.IServiceProvider ServiceProvider { get; set; }
        public static void RegisterServices(global::Microsoft.Extensions.DependencyInjection.IServiceCollection collection)
        {
            AddAppSettings(collection);
            // AutoMapper is configured and validated here, so a mapping error throws during
            // RegisterServices rather than at first use.
            collection.AddAutoMapper();
            collection.AddSingleton<global::SELRANEX.Net.Services.Security.IAppSecurity, global::SELRANEX.Net.Services.Security.ServerPinSecurity>();
            collection.AddSingleton<global::SELRANEX.Net.Services.Security.IAuthenticator, global::SELRANEX.Net.Services.Security.ServerPinAuthenticator>();
            collection.AddSingleton<global::SELRANEX.Net.Services.IPilotFeedbackService, global::SELRANEX.Net.Services.PilotFeedbackService>();
            collection.AddSingleton<global::SELRANEX.Net.Services.ISettingsService, global::SELRANEX.Net.Services.SettingsService>();
            collection.AddSingleton<global::SELRANEX.Net.Services.FeedbackService>();
            collection.AddSingleton<global::SELRANEX.Net.Services.Security.ICertificatePinningCheckService, global::SELRANEX.Net.Services.Security.CertificatePinningCheckService>();
            // The root provider owns every singleton; scopes created from it share those
            // instances.
            _rootProvider = collection.BuildServiceProvider();
            // Creates the first scope so ServiceProvider is usable as soon as RegisterServices
            // returns.
            ResetScope();
        }
        public static T Resolve<T>()
        {
            // GetRequiredService throws InvalidOperationException when T has no registration
            // instead of returning null.
            return ServiceProvider.GetRequiredService<T>();
        }
        // forces scope to reset and removes any data from scoped memory
        public static void ResetScope()
        {
            // The null check covers the first call, when no scope exists yet; disposing a scope
            // disposes the disposable services it created, while the root keeps its singletons.
            _scope?.Dispose();
            _scope = _rootProvider.CreateScope();
            // Every registration shown in this class is a singleton held by the root, so a reset
            // leaves those instances in place.
            ServiceProvider = _scope.ServiceProvider;
        }
        static void AddAppSettings(global::Microsoft.Extensions.DependencyInjection.IServiceCollection collection)
        {
            // SELRANEX_ENV (Tst, Acc, Prd or Mock) picks the settings variant; anything else keeps
            // production. Mock goes with the mock authentication (datalab pages, no DigiD).
            var environment = global::System.Environment.GetEnvironmentVariable("SELRANEX_ENV");
            // The comparisons are ordinal and case-sensitive: with SELRANEX_ENV set to "acc", or
            // left unset (null), none of the branches match and AppSettingsPrd is registered. The
            // type is registered, not an instance, so the container constructs it on first
            // resolve.
            collection.AddSingleton(typeof(global::SELRANEX.Net.Configuration.AppSettings), environment == "Tst" ? typeof(global::SELRANEX.Net.Configuration.AppSettingsTst) : environment == "Acc" ? typeof(global::SELRANEX.Net.Configuration.AppSettingsAcc) : environment == "Mock" ? typeof(global::SELRANEX.Net.Configuration.AppSettingsMock) : typeof(global::SELRANEX.Net.Configuration.AppSettingsPrd));
            // Only the exact value "Mock" selects MockAuthenticationService; "Tst", "Acc" and
            // every other value get AuthenticationService.
            collection.AddSingleton(typeof(global::SELRANEX.Net.Services.IAuthenticationService), environment == "Mock" ? typeof(global::SELRANEX.Net.Services.MockAuthenticationService) : typeof(global::SELRANEX.Net.Services.AuthenticationService));
            collection.AddSingleton<global::SELRANEX.Net.Services.IEnrollmentService, global::SELRANEX.Net.Services.EnrollmentService>();
        }
        /// <summary>
        /// Private extension method, allowed because ServiceContainer is a static class.
        /// </summary>
        static void AddAutoMapper(this global::Microsoft.Extensions.DependencyInjection.IServiceCollection collection)
        {
            // Enum.Parse with ignoreCase true throws ArgumentException if the enum has no member
            // named "Onbekend" in any casing, which would stop startup here.
            var mappingtest = global::System.Enum.Parse<global::SELRANEX.Net.Services.Backend.ApiModel.MPO.AfgenomenUren_JaaroverzichtKinderopvangType>("Onbekend", true).ToString();
            var configuration = new AutoMapper.MapperConfiguration(cfg => cfg.AddProfile(new global::SELRANEX.Net.Mappers.MappingProfile()));
            // Throws if any destination member in the profile is left unmapped, failing startup
            // rather than a later mapping.
            configuration.AssertConfigurationIsValid();
            // One mapper instance is built from the validated configuration and shared as a
            // singleton.
            collection.AddSingleton<AutoMapper.IMapper>(new AutoMapper.Mapper(configuration));
        }

        static global::Microsoft.Extensions.DependencyInjection.IServiceScope _scope;
        static global::System.IServiceProvider _rootProvider;
    }
}

#pragma warning disable CA1063, CA1416
namespace SELRANEX.Net
{
    public partial class App : global::Xamarin.Forms.Application
    {
        /// <summary>
        /// Null until the first permission check, which sets it as the baseline; later checks
        /// compare against it to detect a change.
        /// </summary>
        bool? _notificationPermissions;
        SELRANEX.Net.Business.BusinessLogic _businessLayer;
        bool _isHandlingDigid;
        string _uri;
        /// <summary>
        /// Order matters: services are registered before settings are resolved, settings are stored
        /// before the license and analytics read them, and BusinessLogic is built last from the
        /// scoped provider.
        /// </summary>
        public App(global::Microsoft.Extensions.DependencyInjection.IServiceCollection serviceCollection)
        {
            // Makes the Android window resize when the soft keyboard opens.
            global::Xamarin.Forms.PlatformConfiguration.AndroidSpecific.Application.UseWindowSoftInputModeAdjust(global::Xamarin.Forms.Application.Current.On<global::Xamarin.Forms.PlatformConfiguration.Android>(), global::Xamarin.Forms.PlatformConfiguration.AndroidSpecific.WindowSoftInputModeAdjust.Resize);
            this.InitializeComponent();
            ServiceContainer.RegisterServices(serviceCollection);
            // Stores the resolved settings statically so code without container access, such as
            // InitializeAnalytics and InitalizePinServer, can read them.
            SELRANEX.Net.Configuration.GlobalAppSettings.Settings = ServiceContainer.Resolve<SELRANEX.Net.Configuration.AppSettings>();
            global::Syncfusion.Licensing.SyncfusionLicenseProvider.RegisterLicense(SELRANEX.Net.Configuration.GlobalAppSettings.Settings.SyncfusionLicense);
            global::Xamarin.Essentials.VersionTracking.Track();
            SetTheme(global::Xamarin.Forms.Application.Current.RequestedTheme);
            // Re-applies the theme whenever the OS theme changes while the app runs.
            global::Xamarin.Forms.Application.Current.RequestedThemeChanged += (sender, e) => SetTheme(e.RequestedTheme);
            // Placeholder page shown until BusinessLogic starts and replaces it.
            MainPage = new SELRANEX.Net.View.Pages.Framework.LoadPage();
            // BusinessLogic is created rather than resolved: its constructor arguments come from
            // the current scope, but the instance itself is held only by this property.
            BusinessLayer = global::Microsoft.Extensions.DependencyInjection.ActivatorUtilities.CreateInstance<SELRANEX.Net.Business.BusinessLogic>(ServiceContainer.ServiceProvider);
        }
        /// <summary>
        /// The cast throws InvalidCastException if Application.Current is some other Application
        /// type.
        /// </summary>
        public static App Instance { get { return ((global::SELRANEX.Net.App)global::Xamarin.Forms.Application.Current); } }
        public SELRANEX.Net.Business.BusinessLogic BusinessLayer
        {
            get
            {
                return _businessLayer;
            }

            private set
            {
                // Skips the change notification when the new value equals the current one.
                if (object.Equals(_businessLayer, value))
                    return;
                _businessLayer = value;
                OnPropertyChanged();
            }
        }
        public bool IsHandlingDigid
        {
            get
            {
                return _isHandlingDigid;
            }

            set
            {
                if (_isHandlingDigid == value)
                    return;
                _isHandlingDigid = value;
                OnPropertyChanged();
            }
        }
        public string URI
        {
            get
            {
                return _uri;
            }

            set
            {
                // Ordinal comparison, so a value differing only in letter case counts as a change
                // and raises PropertyChanged.
                if (string.Equals(_uri, value, global::System.StringComparison.Ordinal))
                    return;
                _uri = value;
                OnPropertyChanged();
            }
        }
        public void OnStop()
        {
            BusinessLayer?.OnStop();
        }
        /// <summary>
        /// Clears app state before starting again, with biometric login turned off for the restart.
        /// </summary>
        public async global::System.Threading.Tasks.Task ResetAndRestartAppAsync()
        {
            await BusinessLayer.ResetAppAsync();
            await BusinessLayer.Start(enableBiometricLogin: false);
        }
        /// <summary>
        /// Restarts without clearing state: BusinessLogic is stopped, then started with biometric
        /// login off.
        /// </summary>
        public async global::System.Threading.Tasks.Task RestartAppAsync()
        {
            BusinessLayer.OnStop();
            await BusinessLayer.Start(enableBiometricLogin: false);
        }
        public async global::System.Threading.Tasks.Task ResetAppAsync()
        {
            await BusinessLayer.ResetAppAsync();
        }
        public void HandleCustomUrlSchemeLinks(string uri)
        {
            // The Uri constructor throws UriFormatException for a relative or malformed string,
            // and this happens before the try block in HandleExternalUrlToApp.
            HandleExternalUrlToApp(new global::System.Uri(uri));
        }
        public void HandleExternalUrlToApp(global::System.Uri uri)
        {
            // The full link is stored before any routing, so it is kept even when routing fails.
            Instance.URI = uri.AbsoluteUri;
            BusinessLayer?.OpenedFromAppLink();
            var qs = global::Microsoft.AspNetCore.WebUtilities.QueryHelpers.ParseQuery(uri.Query);
            try
            {
                switch (uri.Segments[uri.Segments.Length - 1])
                {
                    case "registered":
                        // A "registered" link without a code parameter does nothing further.
                        if (qs.ContainsKey("code"))
                            BusinessLayer.CompleteRegistration(qs["code"]);
                    break;
                    case "error":
                        if (qs.ContainsKey("errorcode"))
                            BusinessLayer.RegistrationError(qs["errorcode"]);
                    break;
                    default:
                        // Any unrecognised last segment is reported as a registration error with
                        // code "500".
                        BusinessLayer.RegistrationError(((int)global::System.Net.HttpStatusCode.InternalServerError).ToString());
                    break;
                }
            }
            catch (global::System.Exception ex)
            {
                // Exceptions from the BusinessLogic calls are tracked and then reported as the
                // same "500" registration error.
                Analytics.TrackHandledException(ex, null);
                BusinessLayer.RegistrationError(((int)global::System.Net.HttpStatusCode.InternalServerError).ToString());
            }
        }
        /// <summary>
        /// Each step awaits the one before it: analytics is ready before the permission check
        /// tracks events, and the pin server is ready before the certificate check and
        /// BusinessLogic start.
        /// </summary>
        protected override async void OnStart()
        {
            // Clears the flag so that only OS settings visits made during this run count in the
            // permission check.
            global::Xamarin.Essentials.Preferences.Set("HasOpenedOsNotificationSettings", false);
            await InitializeAnalytics();
            await CheckNotificationPermissionAsync();
            await InitalizePinServer();
            ServiceContainer.Resolve<SELRANEX.Net.Services.Security.ICertificatePinningCheckService>().StartCertificateCheck();
            // Biometric login is enabled only on this cold start; the restart paths pass false.
            await BusinessLayer.Start(enableBiometricLogin: true);
        }
        protected override void OnSleep()
        {
            BusinessLayer?.OnSleep();
        }
        /// <summary>
        /// The flag is cleared last, after CheckNotificationPermissionAsync has read it, so a trip
        /// to the OS settings while the app slept is honoured once.
        /// </summary>
        protected override async void OnResume()
        {
            await InitializeAnalytics();
            await InitalizePinServer();
            BusinessLayer?.OnResume();
            await CheckNotificationPermissionAsync();
            global::Xamarin.Essentials.Preferences.Set("HasOpenedOsNotificationSettings", false);
        }
        protected override void OnAppLinkRequestReceived(global::System.Uri uri)
        {
            HandleExternalUrlToApp(uri);
        }
        /// <summary>
        /// Trace: on the first call with permission granted, the baseline becomes true, nothing is
        /// re-registered, and only tracking and pending-notification removal run. On a later call
        /// where permission has gone from false to true, the change branch runs.
        /// </summary>
        async global::System.Threading.Tasks.Task CheckNotificationPermissionAsync()
        {
            try
            {
                var notificationPermissionService = ServiceContainer.Resolve<SELRANEX.Net.Services.Notifications.INotificationPermissionService>();
                var permissionGranted = await notificationPermissionService.IsNotificationPermissionGrantedAsync();
                if (_notificationPermissions is null)
                    _notificationPermissions = permissionGranted;
                if (_notificationPermissions != permissionGranted)
                {
                    _notificationPermissions = permissionGranted;
                    var hasOpenedOsNotificationSettings = global::Xamarin.Essentials.Preferences.Get("HasOpenedOsNotificationSettings", false);
                    // Re-registers when the notification library is not initialised, when it is
                    // initialised but has no token, or when the user opened the OS notification
                    // settings.
                    if (!BraroNix.Notification.Notification.IsInitialized || BraroNix.Notification.Notification.IsInitialized && string.IsNullOrEmpty(BraroNix.Notification.Notification.NotificationToken) || hasOpenedOsNotificationSettings)
                    {
                        notificationPermissionService.RegisterForRemoteNotifications();
                        // Both preferences receive the same value, the newly observed permission.
                        global::Xamarin.Essentials.Preferences.Set("MnsNotificatiesGewenstDoorGebruiker", permissionGranted);
                        global::Xamarin.Essentials.Preferences.Set("SystemNotificatiesToegestaan", permissionGranted);
                        await SELRANEX.Net.Services.Notifications.MnsRegisterService.Instance.RegisterAsync();
                    }
                    // Sent on every permission change, whether or not re-registration happened.
                    global::Xamarin.Forms.MessagingCenter.Send(this, "NotificationPermissionsChanged");
                }
                // Runs on every check, not only on a change, so each start and resume logs the
                // stored preference.
                TrackPermissions();
                if (permissionGranted)
                    ServiceContainer.Resolve<SELRANEX.Net.Services.Notifications.INotificationService>().RemovePendingNotifications();
            }
            catch (global::System.Exception ex)
            {
                // Failures are tracked and swallowed, so a failed check never stops OnStart or
                // OnResume.
                Analytics.TrackHandledException(ex, new global::System.Collections.Generic.Dictionary<string, string> { {"Method", "CheckNotificationPermissionAsync"}, {"Message", "Er is een fout opgetreden bij het registreren voor push notifications"}});
            }
        }
        static void TrackPermissions()
        {
            // Reads the stored preference, defaulting to false when it was never set, before
            // converting it for the event text.
            var mnsPermissions = SELRANEX.Net.Helpers.StringHelper.BoolToUitAan(global::Xamarin.Essentials.Preferences.Get("MnsNotificatiesGewenstDoorGebruiker", false));
            var mnsPermissionMessage = $"ToeslagNotificaties {mnsPermissions}";
            Analytics.TrackEvent("NotificatiesBijAppOpenen", mnsPermissionMessage);
        }
        private async global::System.Threading.Tasks.Task InitializeAnalytics()
        {
            // Initialisation happens once per process; later calls return immediately.
            if (Analytics.IsInitialized)
                return;
            AnalyticsConfiguration analyticsConfiguration;
            // Tracking is enabled when it was never initialised (first run) or when it was
            // initialised and is still allowed; if TrackingToegestaan becomes false, every logging
            // channel is switched off.
            if(!global::Xamarin.Essentials.Preferences.Get("TrackingInitialized", false) || global::Xamarin.Essentials.Preferences.Get("TrackingInitialized", false) && global::Xamarin.Essentials.Preferences.Get("TrackingToegestaan", false))
            {
                analyticsConfiguration = new AnalyticsConfiguration
                {
                    AndroidAppCenterId = SELRANEX.Net.Configuration.GlobalAppSettings.Settings.AppCenterAppIdDroid,
                    IosAppCenterId = SELRANEX.Net.Configuration.GlobalAppSettings.Settings.AppCenterAppIdIOS,
                    PiwikId = SELRANEX.Net.Configuration.GlobalAppSettings.Settings.PiwikServiceId,
                    PiwikUrl = SELRANEX.Net.Configuration.GlobalAppSettings.Settings.PiwikServiceUrl,
                    EnablePiwikExceptionLogging = false,
                    BuildConfiguration = SELRANEX.Net.Configuration.GlobalAppSettings.Settings.TargetEnvironment.ToString(),
                    EnablePiwikAnalyticLogging = true,
                    EnableAppCenterAnalyticsLogging = true,
                    EnableAppCenterCrashLogging = true,
                    EnableAppCenterExceptionLogging = true,
                };
                // On first run these two flags are persisted as true, so later runs take this
                // branch until TrackingToegestaan is changed.
                global::Xamarin.Essentials.Preferences.Set("TrackingToegestaan", true);
                global::Xamarin.Essentials.Preferences.Set("TrackingInitialized", true);
            }
            else
            {
                analyticsConfiguration = new AnalyticsConfiguration
                {
                    AndroidAppCenterId = SELRANEX.Net.Configuration.GlobalAppSettings.Settings.AppCenterAppIdDroid,
                    IosAppCenterId = SELRANEX.Net.Configuration.GlobalAppSettings.Settings.AppCenterAppIdIOS,
                    PiwikId = SELRANEX.Net.Configuration.GlobalAppSettings.Settings.PiwikServiceId,
                    PiwikUrl = SELRANEX.Net.Configuration.GlobalAppSettings.Settings.PiwikServiceUrl,
                    EnablePiwikExceptionLogging = false,
                    BuildConfiguration = SELRANEX.Net.Configuration.GlobalAppSettings.Settings.TargetEnvironment.ToString(),
                    EnablePiwikAnalyticLogging = false,
                    EnableAppCenterAnalyticsLogging = false,
                    EnableAppCenterCrashLogging = false,
                    EnableAppCenterExceptionLogging = false,
                };
            }
            await Analytics.InitializeAsync(analyticsConfiguration);
        }
        internal async global::System.Threading.Tasks.Task InitalizePinServer()
        {
            // Initialised only once; the target environment comes from the settings, and the name
            // and RSAKeyValue key are fixed arguments.
            if (!BraroNix.PinServer.PinServer.IsInitialized)
                await BraroNix.PinServer.PinServer.InitializeAsync(
                    SELRANEX.Net.Configuration.GlobalAppSettings.Settings.TargetEnvironment,
                    "selranex",
                    "<RSAKeyValue><Modulus>vPcttileZP4Eonmmq2HOA3GvUsxLK8qvglUYzETG5Z9r/PZprT4i2GS9Cz8SDlmf8saeUBxLHzq2Nz5QPdsi67RLwwwYlDAl/k2PTST/XmtPmU+X6GxwEplr0iAJXtkH84QYTMS/IEfPA6nihqN1tm6oXVYEnWG3LIftzD04rlolsZiGK2MknCnL7xx+q9H3SMPRFOSZSvAvr8GkdrqxMZBKZo465EMdmp836KhBb6Evy5hPICWEp8AUPn6BDFE6KZfWJXiDFX5Cwl54z280O3h1lgLRJpgaUbTumEF6PoFkIAF9atmJSJTnt4U447npzllcmKZhNj98n8xoO2xC6zALgOD2IXRqisu4y9d/v4UNXB+rEzdbsu9pQ6uitFne3DcpsyU8WSdLHlLgqOVd89kbLR0e2cMvvzU3a43DcPmx8Abe7FLhMjXpPN0SNjg2RmfC/iS14v2vCRZD/xcKxvSJzg91qytRY6eBa114riG/3tsDw7Hd33PE1rI7Q7Jt</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>"
                    );
        }
        void SetTheme(global::Xamarin.Forms.OSAppTheme requestedTheme)
        {
            // Dark gets the dark theme; Light and Unspecified both fall to the light theme. The
            // whole resource dictionary is replaced rather than merged.
            if (requestedTheme == global::Xamarin.Forms.OSAppTheme.Dark)
            {
                Resources = new SELRANEX.Net.Resources.Styles.DarkTheme();
            }
            else
            {
                Resources = new SELRANEX.Net.Resources.Styles.LightTheme();
            }
        }
    }
}
#pragma warning restore CA1063, CA1416
