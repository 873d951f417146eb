/*
 * Registers the Android implementations of the shared app's service interfaces in a
 * ServiceCollection. MainActivity calls this before passing the collection to App, so every
 * registration must be in place before App is constructed.
 */
using SELRANEX.Droid.DependencyServices;
using SELRANEX.Net;
using SELRANEX.Net.DependencyServices;
using SELRANEX.Net.Helpers;
using SELRANEX.Net.i18n;
using SELRANEX.Net.Services;
using SELRANEX.Net.Services.Notifications;
using SELRANEX.Net.Interfaces;
using Microsoft.Extensions.DependencyInjection;

namespace SELRANEX.Droid
{
    public static class Configuration
    {
        /// <summary>
        /// Each entry is a singleton, so the container creates at most one instance per interface
        /// and gives that same object to every consumer.
        /// </summary>
        public static void RegisterServices(this ServiceCollection collection)
        {
            collection.AddSingleton<INotificationPermissionService, NotificationPermissionService>();
            collection.AddSingleton<INotificationService, AndroidNotificationManager>();
            collection.AddSingleton<IWebViewBaseUrl, WebViewBaseUrl>();
            collection.AddSingleton<ICalculateButtonWidth, CalculateButtonWidth>();
            collection.AddSingleton<IKeyStore, AndroidKeyStore>();
            collection.AddSingleton<IAuthenticationWithBiometrics, AuthenticationWithBiometrics>();
            collection.AddSingleton<ISHA256Hasher, SHA256Hasher>();
            collection.AddSingleton<ILocale, Locale_Android>();
            collection.AddSingleton<IA11yService, A11yService>();
            collection.AddSingleton<IJsonStorage, JsonStorageDroid>();
            collection.AddSingleton<IStatusBarColorHelper, StatusBarColorHelper>();
            collection.AddSingleton<ISafeAreaService, SafeAreaService>();
            collection.AddSingleton<ISupportChecker, SupportChecker>();
        }
    }
}
