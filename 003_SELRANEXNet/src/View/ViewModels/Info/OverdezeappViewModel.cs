using System.Threading.Tasks;
using System.Windows.Input;
using Plugin.StoreReview;
using SELRANEX.Net.Configuration;
using SELRANEX.Net.Services;
using SELRANEX.Net.View.Pages.Info;
using SELRANEX.Net.View.ViewModels.Framework;
using Xamarin.Essentials;

namespace SELRANEX.Net.View.ViewModels.Info
{
    /// <summary>
    /// About the app: its version, the pages on safe use, open source, accessibility and privacy,
    /// rating the app in the store and, for pilot participants, the pilot survey.
    /// </summary>
    public class OverdezeappViewModel : AbstractViewModel
    {
        private readonly ISettingsService _settingsService;
        private bool _isPilotUser;

        public OverdezeappViewModel(ISettingsService settingsService) : base(null)
        {
            _settingsService = settingsService;
        }

        public string VersieLabel => $"{Resources.Resources.LA012} {AppInfo.VersionString} ({AppInfo.BuildString})";

        public string VersieLabelA11y => $"{Resources.Resources.LA012} {AppInfo.VersionString}";

        public bool IsPilotUser
        {
            get => _isPilotUser;
            set
            {
                if (_isPilotUser == value)
                    return;
                _isPilotUser = value;
                OnPropertyChanged(nameof(IsPilotUser));
            }
        }

        public ICommand VeiliggebruikCommand => AnalyticsCommandFromTask(nameof(VeiliggebruikCommand), async obj => await Navigation.PushAsync(new VeiligGebruikPage()));

        public ICommand OpenSourceCommand => AnalyticsCommandFromTask(nameof(OpenSourceCommand), async obj => await Navigation.PushAsync(new OpenSourcePage { BindingContext = new OpenSourceViewModel() }));

        public ICommand ToegankelijkheidCommand => AnalyticsCommandFromTask(nameof(ToegankelijkheidCommand), async obj => await Navigation.PushAsync(new ToegankelijkheidPage { BindingContext = new ToegankelijkheidViewModel() }));

        public ICommand PrivacyCommand => AnalyticsCommandFromTask(nameof(PrivacyCommand), async obj => await Navigation.PushAsync(new PrivacyPage { BindingContext = new PrivacyViewModel() }));

        /// <summary>
        /// Opens the app's page in the store, where it can be rated (as the update notice does).
        /// </summary>
        public ICommand RateAppCommand => AnalyticsCommandFromTask(nameof(RateAppCommand), obj =>
        {
            var appId = DeviceInfo.Platform == DevicePlatform.iOS ? GlobalAppSettings.Settings.AppStoreId : GlobalAppSettings.Settings.PlayStoreId;
            CrossStoreReview.Current.OpenStoreListing(appId);
            return Task.CompletedTask;
        });

        /// <summary>
        /// Opens the pilot survey; a user who opened it is not asked for it again.
        /// </summary>
        public ICommand RatePilotCommand => AnalyticsCommandFromTask(nameof(RatePilotCommand), async obj =>
        {
            _settingsService.IsPilotFeedbackPageShown = true;
            await Navigation.PushAsync(new EnquetePage { BindingContext = new EnqueteViewModel() });
        });

        public override async void OnAppearing()
        {
            base.OnAppearing();
            IsPilotUser = await AfgenomenOpvangService.Instance.GetIsPilotDeelnemerAsync(true) == true;
        }
    }
}
