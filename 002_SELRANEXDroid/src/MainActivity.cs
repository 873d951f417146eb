/*
 * Hosts the Xamarin.Forms app as the launcher activity. OnCreate sets up the splash screen, Dutch
 * culture, Forms and popups, builds the service container, loads App, then initializes BraroNix
 * and its notification module. A notification tap carries a "deeplink" extra, handled in OnCreate
 * on a cold start and in OnNewIntent when the activity is already on top. App's IsHandlingDigid
 * and URI survive recreation through the saved-state bundle.
 */
using System;
using System.Globalization;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Microsoft.Extensions.DependencyInjection;
using SELRANEX.Net;
using SELRANEX.Net.Configuration;
using SELRANEX.Net.Services;
using SELRANEX.Net.Services.Notifications;
using Rg.Plugins.Popup;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace SELRANEX.Droid
{
    /// <summary>
    /// SingleTop sends a new intent to the existing top instance's OnNewIntent instead of stacking
    /// another. The listed configuration changes are handled without recreating the activity, so
    /// rotating the screen or switching dark mode does not rerun OnCreate.
    /// </summary>
    [Activity(Label = "Kinderopvangtoeslag", LaunchMode = LaunchMode.SingleTop, Theme = "@style/SplashTheme", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode)]
    [IntentFilter(new[] { Intent.ActionView }, DataScheme = "https", DataHost = "links.selranex.example", DataPathPrefix = "/", AutoVerify = true, Categories = new[] { Android.Content.Intent.CategoryDefault, Android.Content.Intent.CategoryBrowsable })]
    [IntentFilter(new[] { Intent.ActionView }, DataScheme = "https", DataHost = "mul-selranex.example", DataPathPrefix = "/", AutoVerify = true, Categories = new[] { Android.Content.Intent.CategoryDefault, Android.Content.Intent.CategoryBrowsable })]
    [IntentFilter(new[] { Intent.ActionView }, DataScheme = "bd-selranex-pub", Categories = new[] { Android.Content.Intent.CategoryDefault, Android.Content.Intent.CategoryBrowsable })]
    public class MainActivity : FormsAppCompatActivity
    {
        private App _app;

        // Static handle to the most recently constructed activity; the constructor overwrites it
        // each time Android creates a new instance.
        internal static Activity Instance { get; private set; }

        public MainActivity()
        {
            Instance = this;
        }

        protected override async void OnCreate(Bundle savedInstanceState)
        {
            // The splash screen must be installed before base.OnCreate so it can replace
            // SplashTheme with the app theme.
            AndroidX.Core.SplashScreen.SplashScreen.InstallSplashScreen(this);

            base.OnCreate(savedInstanceState);

            if (Window != null && Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                Window.ClearFlags(WindowManagerFlags.TranslucentStatus);
                Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
            }

            // Set cultureinfo
            var cultureInfo = new CultureInfo("nl-NL");
            // Dutch formatting applies to every thread that has no culture of its own set,
            // including the thread-pool threads used by async code.
            CultureInfo.DefaultThreadCurrentCulture = cultureInfo;
            CultureInfo.DefaultThreadCurrentUICulture = cultureInfo;

            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            // Forms flags only take effect when they are set before Forms.Init.
            Forms.SetFlags(new string[] { "CollectionView_Experimental" });
            Forms.Init(this, savedInstanceState);

            Popup.Init(this);

            var collection = new ServiceCollection();
            collection.RegisterServices();

            _app = new App(collection);
            LoadApplication(_app);
            InitializeBraroNix(this, savedInstanceState);

            // The guard keeps a recreated activity from initializing notifications twice.
            // Afterwards the stored device token is restored, or null if none was saved.
            if (!BraroNix.Notification.Notification.IsInitialized)
            {
                await BraroNix.Notification.Notification.InitializeAsync(GlobalAppSettings.Settings.TargetEnvironment, GlobalAppSettings.Settings.MnsAppId);
                BraroNix.Notification.Notification.NotificationToken = Preferences.Get("NotificationDeviceToken", null);
            }


            // On a cold start from a notification tap, the extra is handled only after
            // notification initialization above has finished.
            if (Intent.HasExtra("deeplink"))
            {
                await NotificationHandlerService.Instance.HandleNotificationOpened(Intent.GetStringExtra("deeplink"));
            }

            // Check if the activity is restarting.
            if (savedInstanceState != null)
            {
                // The activity is restarting, restore the saved state.
                App.Instance.IsHandlingDigid = savedInstanceState.GetBoolean("IsHandlingDigiD");
                // These keys must match the ones written in OnSaveInstanceState. A saved URI is
                // passed to the custom-scheme handler again after recreation.
                App.Instance.URI = savedInstanceState.GetString("URI");
                if (App.Instance.URI != null)
                {
                    App.Instance.HandleCustomUrlSchemeLinks(App.Instance.URI);
                }
            }

            // The secure flag blocks screenshots and hides the content in the recent-apps preview;
            // OnResume sets it again.
            Window.SetFlags(WindowManagerFlags.Secure, WindowManagerFlags.Secure);
        }

        // Forwards the result to both permission libraries so their pending requests can complete,
        // then passes it to the base class.
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            Plugin.Permissions.PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        public override void OnCreateContextMenu(IContextMenu menu, Android.Views.View v, IContextMenuContextMenuInfo menuInfo)
        {
            base.OnCreateContextMenu(menu, v, menuInfo);
        }

        protected override void OnStop()
        {
            // Null-conditional because _app stays unset if OnCreate failed before assigning it.
            _app?.OnStop();
            base.OnStop();
        }

        protected override void OnResume()
        {
            base.OnResume();

            Window.SetFlags(WindowManagerFlags.Secure, WindowManagerFlags.Secure);
        }

        // Because of SingleTop, a notification tap while this activity is on top arrives here, not
        // in OnCreate. The extra is read from the parameter because Activity.Intent still holds
        // the original intent.
        protected override async void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            if (intent.HasExtra("deeplink"))
            {
                await NotificationHandlerService.Instance.HandleNotificationOpened(intent.GetStringExtra("deeplink"));
            }
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            outState.PutBoolean("IsHandlingDigiD", App.Instance.IsHandlingDigid);
            outState.PutString("URI", App.Instance.URI);
            base.OnSaveInstanceState(outState);
        }

        private void InitializeBraroNix(
            Activity activity,
            Bundle bundle)
        {
            // Network requests do not follow redirects automatically, certificate pins come from
            // AppSettings, and HTTP request details are not logged.
            var configuration =
                new BraroNix.Configuration.BraroNixConfiguration(GlobalAppSettings.Settings.BraroNixInternalStoragePassword, false)
                {
                    DefaultNetworkConfiguration = new BraroNix.Network.NetworkConfiguration { AllowAutoRedirect = false },
                    PinConfiguration = AppSettings.CertificatePinning,
                    LogHttpRequestDetails = false
                };

            BraroNix.BraroNix.Initialize(activity, bundle, configuration, new Logger());
        }
    }
}
