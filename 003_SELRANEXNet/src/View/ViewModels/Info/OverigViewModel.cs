using System.Threading.Tasks;
using System.Windows.Input;
using BraroNix.Analytics;
using SELRANEX.Net.Helpers;
using SELRANEX.Net.Resources;
using SELRANEX.Net.Services.Notifications;
using SELRANEX.Net.View.Pages.Framework;
using SELRANEX.Net.View.Pages.Info;
using SELRANEX.Net.View.ViewModels.Framework;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SELRANEX.Net.View.ViewModels.Info
{
    /// <summary>
    /// The settings page: new-message notifications and usage statistics on or off, log out,
    /// deactivate the app, and the information pages.
    /// </summary>
    public class OverigViewModel : AbstractViewModel
    {
        private readonly INotificationPermissionService _notificationPermissionService;
        private bool _mnsNotificationsEnabled;
        private bool _trackingToegestaan;

        public OverigViewModel(INotificationPermissionService notificationPermissionService) : base(null)
        {
            _notificationPermissionService = notificationPermissionService;

            // The switches show what the user chose; the Toggled commands act on a change.
            _mnsNotificationsEnabled = Preferences.Get(Constants.MnsNotificationsWantedByUser, false);
            _trackingToegestaan = Preferences.Get(Constants.TrackingToegestaan, false);
        }

        public bool MnsNotificationsEnabled
        {
            get => _mnsNotificationsEnabled;
            set
            {
                if (_mnsNotificationsEnabled == value)
                    return;
                _mnsNotificationsEnabled = value;
                OnPropertyChanged(nameof(MnsNotificationsEnabled));
            }
        }

        public bool TrackingToegestaan
        {
            get => _trackingToegestaan;
            set
            {
                if (_trackingToegestaan == value)
                    return;
                _trackingToegestaan = value;
                OnPropertyChanged(nameof(TrackingToegestaan));
            }
        }

        /// <summary>
        /// Registers at or deregisters from the notification service (MNS) as the switch now says.
        /// </summary>
        public ICommand MeldingenCommand => new Command(async () => await ZetMeldingenAsync(MnsNotificationsEnabled));

        /// <summary>
        /// Stores the choice and switches the statistics on or off at once.
        /// </summary>
        public ICommand VerzamelenStatistiekenCommand => new Command(async () =>
        {
            Preferences.Set(Constants.TrackingToegestaan, TrackingToegestaan);
            Analytics.TrackEvent("Diversen", "VerzamelenStatistieken", TrackingToegestaan.ConvertToJaNee());

            var configuration = Analytics.GetCurrentConfiguration();
            configuration.EnablePiwikAnalyticLogging = TrackingToegestaan;
            configuration.EnableAppCenterAnalyticsLogging = TrackingToegestaan;
            configuration.EnableAppCenterCrashLogging = TrackingToegestaan;
            configuration.EnableAppCenterExceptionLogging = TrackingToegestaan;
            await Analytics.UpdateConfigurationAsync(configuration);
        });

        /// <summary>
        /// Logging out asks the PIN again: the app starts over without its data being reset.
        /// </summary>
        public ICommand LogoutCommand => new Command(async () =>
        {
            Analytics.TrackEvent("Button", nameof(LogoutCommand));
            await ((App)Application.Current).RestartAppAsync();
        });

        public ICommand PushNotificationsCommand => new Command(async () => await Navigation.PushAsync(new PushNotificationsPage()));

        public ICommand ResetAppCommand => new Command(async () => await Navigation.PushAsync(new AppDeactivatiePage()));

        public ICommand OverDezeAppCommand => new Command(async () => await Navigation.PushAsync(new OverdezeappPage()));

        public ICommand OverToeslagenCommand => new Command(async () =>
        {
            try
            {
                Analytics.TrackEvent("ExterneLink", "OverToeslagen");
                await Launcher.OpenAsync("https://www.taxoffice.example/toeslagen");
            }
            catch (FeatureNotSupportedException)
            {
                await Dialogs.AlertAsync(Resources.Resources.IN052, Resources.Resources.FO043, Resources.Resources.KN005, null);
            }
        });

        private async Task ZetMeldingenAsync(bool aan)
        {
            if (aan)
            {
                // Without the device's permission nothing arrives: ask for it, and on Android a
                // refusal opens the system settings, where the user may still allow it.
                var permissionGranted = await _notificationPermissionService.IsNotificationPermissionGrantedAsync()
                                        || await _notificationPermissionService.RequestNotificationPermissionAsync();

                if (!permissionGranted && Device.RuntimePlatform == Device.Android)
                {
                    _notificationPermissionService.OpenNotificationSettings();
                }

                Preferences.Set(Constants.MnsNotificationsWantedByUser, true);
                Preferences.Set(Constants.SystemNotificatiesEnabled, permissionGranted);

                if (permissionGranted)
                {
                    await MnsRegisterService.Instance.RegisterAsync();
                }
            }
            else
            {
                Preferences.Set(Constants.MnsNotificationsWantedByUser, false);

                if (BraroNix.Notification.Notification.IsInitialized && BraroNix.Notification.Notification.IsRegistered)
                {
                    await MnsRegisterService.Instance.DeregisterAsync();
                }
            }

            Analytics.TrackEvent("Diversen", "Meldingen", aan.ConvertToJaNee());
        }
    }
}
