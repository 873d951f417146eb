using System.Threading.Tasks;
using System.Windows.Input;
using BraroNix.Analytics;
using SELRANEX.Net.DependencyServices;
using SELRANEX.Net.Helpers;
using SELRANEX.Net.Resources;
using SELRANEX.Net.Services.Notifications;
using SELRANEX.Net.View.ViewModels.Framework;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SELRANEX.Net.View.ViewModels.Info
{
    /// <summary>
    /// The notification settings: the device's permission for the app's notifications, new-message
    /// notifications through MNS and the reminders of the payment dates. The last two can only be
    /// switched while the permission is given.
    /// </summary>
    public class PushNotificationsViewModel : AbstractViewModel
    {
        private readonly INotificationPermissionService _notificationPermissionService;
        private readonly IJsonStorage _jsonStorage;
        private readonly BetaaldataNotificationService _betaaldataNotificationService;

        private bool _notificationsEnabledInApp;
        private bool _mnsNotificationsEnabled;
        private bool _notificationBetaalDatumEnabled;

        public PushNotificationsViewModel(INotificationPermissionService notificationPermissionService, INotificationService notificationService, IJsonStorage jsonStorage) : base(null)
        {
            _notificationPermissionService = notificationPermissionService;
            _jsonStorage = jsonStorage;
            _betaaldataNotificationService = new BetaaldataNotificationService(notificationPermissionService, notificationService);

            _mnsNotificationsEnabled = Preferences.Get(Constants.MnsNotificationsWantedByUser, false);
            // A missing preference counts as enabled, as in BetaaldataNotificationService.Register.
            _notificationBetaalDatumEnabled = Preferences.Get("NotificatieBetaalDatum", true);

            // The permission can change outside the app (the system settings); App reports it on
            // resume. Registrations report their success.
            MessagingCenter.Subscribe<App>(this, "NotificationPermissionsChanged", async sender => await UpdatePermissionAsync());
            MessagingCenter.Subscribe<MnsRegisterService>(this, "MnsRegistered", sender => MNSNotificationsEnabled = true);
            MessagingCenter.Subscribe<BetaaldataNotificationService>(this, "BetaalDataRegistered", sender => NotificationBetaalDatumEnabled = true);
        }

        public bool NotificationsEnabledInApp
        {
            get => _notificationsEnabledInApp;
            set
            {
                if (_notificationsEnabledInApp == value)
                    return;
                _notificationsEnabledInApp = value;
                OnPropertyChanged(nameof(NotificationsEnabledInApp));
            }
        }

        public bool MNSNotificationsEnabled
        {
            get => _mnsNotificationsEnabled;
            set
            {
                if (_mnsNotificationsEnabled == value)
                    return;
                _mnsNotificationsEnabled = value;
                OnPropertyChanged(nameof(MNSNotificationsEnabled));
            }
        }

        public bool NotificationBetaalDatumEnabled
        {
            get => _notificationBetaalDatumEnabled;
            set
            {
                if (_notificationBetaalDatumEnabled == value)
                    return;
                _notificationBetaalDatumEnabled = value;
                OnPropertyChanged(nameof(NotificationBetaalDatumEnabled));
            }
        }

        /// <summary>
        /// The app cannot give or take the permission itself: switching on asks for it, and where
        /// that is refused or the switch goes off, the system settings open.
        /// </summary>
        public ICommand ToggleNotificationsCommand => new Command<ToggledEventArgs>(async e =>
        {
            var granted = await _notificationPermissionService.IsNotificationPermissionGrantedAsync();
            if (e.Value == granted)
            {
                return;
            }

            if (e.Value)
            {
                granted = await _notificationPermissionService.RequestNotificationPermissionAsync();
            }

            if (e.Value != granted)
            {
                _notificationPermissionService.OpenNotificationSettings();
            }

            await UpdatePermissionAsync();
        });

        public ICommand ToggleMnsRegistrationCommand => new Command<ToggledEventArgs>(async e =>
        {
            Preferences.Set(Constants.MnsNotificationsWantedByUser, e.Value);
            MNSNotificationsEnabled = e.Value;

            if (e.Value)
            {
                await MnsRegisterService.Instance.RegisterAsync();
            }
            else if (BraroNix.Notification.Notification.IsInitialized && BraroNix.Notification.Notification.IsRegistered)
            {
                await MnsRegisterService.Instance.DeregisterAsync();
            }

            Analytics.TrackEvent("Diversen", "Meldingen", e.Value.ConvertToJaNee());
        });

        /// <summary>
        /// Schedules or cancels the reminders; the stored choice lets the device schedule them again
        /// after a restart of the phone.
        /// </summary>
        public ICommand ToggleBetaalDatumNotificationCommand => new Command<ToggledEventArgs>(e =>
        {
            NotificationBetaalDatumEnabled = e.Value;
            _jsonStorage.StoreBetaaldataPermission(e.Value);

            if (e.Value)
            {
                _betaaldataNotificationService.Register(true);
            }
            else
            {
                _betaaldataNotificationService.Unregister();
            }

            Analytics.TrackEvent("Diversen", "BetaaldatumHerinnering", e.Value.ConvertToJaNee());
        });

        public override async void OnAppearing()
        {
            base.OnAppearing();
            await UpdatePermissionAsync();
        }

        private async Task UpdatePermissionAsync()
        {
            NotificationsEnabledInApp = await _notificationPermissionService.IsNotificationPermissionGrantedAsync();
            // With the permission given, the reminders whose switch is on are set at once.
            if (NotificationsEnabledInApp)
                _betaaldataNotificationService.Register();
        }
    }
}
