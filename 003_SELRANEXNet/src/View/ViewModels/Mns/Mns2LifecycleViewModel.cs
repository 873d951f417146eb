/*
 * Fills a modal lifecycle notice from a lifecycle response. The response's status picks the title,
 * body, button texts and commands, and the two flags that decide whether the bottom bar shows. The
 * constructor stores the response and a TaskCompletionSource, then sets all properties once
 * through SetPropertiesBasedOnMNSResult. ClosePageCommand pops the modal and completes that task
 * with true, so the caller awaiting it can continue. UpdateAppCommand opens the store listing and
 * leaves both the page and the task as they are.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using BraroNix.Analytics;
using BraroNix.Lifecycle;
using SELRANEX.Net.Configuration;
using SELRANEX.Net.View.ViewModels.Framework;
using Plugin.StoreReview;
using Xamarin.Essentials;
using Xamarin.Forms;
using static System.String;

namespace SELRANEX.Net.View.ViewModels.Mns
{
    using Resources = SELRANEX.Net.Resources.Resources;

    public class Mns2LifecycleViewModel : AbstractViewModel
    {
        private readonly Mns2LifecycleResponse _lifecycleResult;
        /// <summary>
        /// Completed with true by ClosePageCommand; this is how the code that showed the page
        /// learns that it was closed.
        /// </summary>
        private readonly TaskCompletionSource<bool> _taskCompletionSource;
        private string _titleText;
        private string _bodyText;
        private string _secondaryButtonText;
        private string _primaryButtonText;
        /// <summary>
        /// Set only for the statuses whose primary button opens the store.
        /// </summary>
        private ImageSource _primaryButtonImage;
        private bool _canClosePage;
        private bool _canUpdateApp;
        private bool _showCurrentVersionNr;
        private string _newVersionText;
        private ICommand _primaryButtonCommand;
        private ICommand _secondaryButtonCommand;
        
        public Mns2LifecycleViewModel(Mns2LifecycleResponse lifecycleResult, TaskCompletionSource<bool> taskCompletionSource) : base(null)
        {
            _lifecycleResult = lifecycleResult;
            _taskCompletionSource = taskCompletionSource;
            SetPropertiesBasedOnMNSResult();
        }

        public string TitleText
        {
            get => _titleText;
            set
            {
                if (string.Equals(_titleText, value, StringComparison.Ordinal))
                    return;
                RefreshView(ref _titleText, value, nameof(TitleText));
            }
        }

        public string BodyText
        {
            get => _bodyText;
            set
            {
                if (string.Equals(_bodyText, value, StringComparison.Ordinal))
                    return;
                RefreshView(ref _bodyText, value, nameof(BodyText));
            }
        }

        public string SecondaryButtonText
        {
            get => _secondaryButtonText;
            set
            {
                if (string.Equals(_secondaryButtonText, value, StringComparison.Ordinal))
                    return;
                RefreshView(ref _secondaryButtonText, value, nameof(SecondaryButtonText));
            }
        }

        public string PrimaryButtonText
        {
            get => _primaryButtonText;
            set
            {
                if (string.Equals(_primaryButtonText, value, StringComparison.Ordinal))
                    return;
                RefreshView(ref _primaryButtonText, value, nameof(PrimaryButtonText));
            }
        }

        public ImageSource PrimaryButtonImage
        {
            get => _primaryButtonImage;
            set
            {
                if (Equals(_primaryButtonImage, value))
                    return;
                RefreshView(ref _primaryButtonImage, value, nameof(PrimaryButtonImage));
            }
        }

        /// <summary>
        /// Zal pagina sluiten indien actie mogelijk
        /// </summary>
        public bool CanClosePage
        {
            get => _canClosePage;
            set
            {
                if (_canClosePage == value)
                    return;
                // ShouldDisplayBottomBar is computed from this flag and CanUpdateApp, so this
                // setter also passes that name to RefreshView, as the CanUpdateApp setter does.
                RefreshView(ref _canClosePage, value, nameof(ShouldDisplayBottomBar));
                RefreshView(ref _canClosePage, value, nameof(CanClosePage));
            }
        }

        /// <summary>
        /// Zal update link tonen
        /// </summary>
        public bool CanUpdateApp
        {
            get => _canUpdateApp;
            set
            {
                if (_canUpdateApp == value)
                    return;
                RefreshView(ref _canUpdateApp, value, nameof(ShouldDisplayBottomBar));
                RefreshView(ref _canUpdateApp, value, nameof(CanUpdateApp));
            }
        }

        /// <summary>
        /// Bepaald of 'huidige versienummer' getoond wordt
        /// </summary>
        public bool ShowCurrentVersionNr
        {
            get => _showCurrentVersionNr;
            set
            {
                if (_showCurrentVersionNr == value)
                    return;
                RefreshView(ref _showCurrentVersionNr, value, nameof(ShowCurrentVersionNr));
            }
        }

        /// <summary>
        /// True when at least one button action applies. False for MustUpdate, Blacklisted and a
        /// null response, where neither flag is set.
        /// </summary>
        public bool ShouldDisplayBottomBar => CanClosePage || CanUpdateApp;

        /// <summary>
        /// The installed app version, shown beside NewVersionText when ShowCurrentVersionNr is set.
        /// </summary>
        public string CurrentVersionText => AppInfo.VersionString;

        /// <summary>
        /// Het label bij 'nieuwste versienummer' zal geupdate worden naar deze property.
        /// </summary>
        public string NewVersionText
        {
            get => _newVersionText;
            set
            {
                if (string.Equals(_newVersionText, value, StringComparison.Ordinal))
                    return;
                RefreshView(ref _newVersionText, value, nameof(NewVersionText));
            }
        }

        /// <summary>
        /// The setter is private: commands are chosen by status during construction, and this class
        /// never reassigns them.
        /// </summary>
        public ICommand PrimaryButtonCommand
        {
            get => _primaryButtonCommand;
            private set
            {
                if (Equals(_primaryButtonCommand, value))
                    return;
                RefreshView(ref _primaryButtonCommand, value, nameof(PrimaryButtonCommand));
            }
        }

        public ICommand SecondaryButtonCommand
        {
            get => _secondaryButtonCommand;
            private set
            {
                if (Equals(_secondaryButtonCommand, value))
                    return;
                RefreshView(ref _secondaryButtonCommand, value, nameof(SecondaryButtonCommand));
            }
        }

        public Command ClosePageCommand => new Command(async () =>
        {
            // The modal is popped before the result is set, so code waiting on the task runs after
            // the page is gone. A second run leaves the completed source as it is.
            await Navigation.PopModalAsync();
            _taskCompletionSource.TrySetResult(true);
        });

        public Command UpdateAppCommand => new Command(() =>
        {
            // iOS uses the App Store id; every other platform falls through to the Play Store id.
            var appId = DeviceInfo.Platform == DevicePlatform.iOS ? GlobalAppSettings.Settings.AppStoreId: GlobalAppSettings.Settings.PlayStoreId;
            // Records the package name and the chosen id with the event.
            Analytics.TrackEvent(
                "AppStoreOpenTest",
                "OpenStore",
                null,
                null,
                new System.Collections.Generic.Dictionary<string, string>
                {
                    {"AppInfo PackageName", AppInfo.PackageName},
                    {"AppId", appId},
                    {"Verwacht Resultaat iOS", "<APP_STORE_ID>"},
                    {"Verwacht Resultaat Android", "<PLAY_STORE_ID>"},
                });
            // Only opens the listing; the page stays open and the task is not completed.
            CrossStoreReview.Current.OpenStoreListing(appId);
        });

        private void SetPropertiesBasedOnMNSResult()
        {
            // With no response, every text, command and flag keeps its default, so the bottom bar
            // stays hidden.
            if (_lifecycleResult == null)
                return;
            // The latest version is set for every status.
            NewVersionText = _lifecycleResult.LatestVersion;
            // A status outside these five cases sets nothing here, leaving only NewVersionText and
            // the message override below.
            switch (_lifecycleResult.Status)
            {
                // CanIgnore gives a single close button, with the server message as body.
                case Mns2Status.CanIgnore:
                {
                    TitleText = Resources.LA137;
                    BodyText = _lifecycleResult.Message;
                    PrimaryButtonText = Resources.KN010;
                    PrimaryButtonCommand = ClosePageCommand;
                    CanClosePage = true;
                    CanUpdateApp = false;
                    break;
                }
                // CanUpdate gives one button that opens the store and no close action.
                case Mns2Status.CanUpdate:
                {
                    TitleText = Resources.LA270;
                    BodyText = Resources.IN094;
                    PrimaryButtonText = Resources.KN039;
                    PrimaryButtonCommand = UpdateAppCommand;
                    PrimaryButtonImage = ImageSource.FromFile("icon_externe_link_white.png");
                    CanClosePage = false;
                    CanUpdateApp = true;
                    break;
                }
                // MustUpdate and Blacklisted differ only in body text: no button commands, both
                // flags false, and the current version shown beside the latest.
                case Mns2Status.MustUpdate:
                {
                    TitleText = Resources.LA271;
                    BodyText = Resources.IN095;
                    CanClosePage = false;
                    CanUpdateApp = false;
                    ShowCurrentVersionNr = true;
                    break;
                }
                case Mns2Status.Blacklisted:
                {
                    TitleText = Resources.LA271;
                    BodyText = Resources.IN096;
                    CanClosePage = false;
                    CanUpdateApp = false;
                    ShowCurrentVersionNr = true;
                    break;
                }
                // CanIgnoreOrUpdate offers both: the primary button opens the store, and the
                // secondary button closes the page and completes the task.
                case Mns2Status.CanIgnoreOrUpdate:
                {
                    TitleText = Resources.LA270;
                    BodyText = Resources.IN097;
                    PrimaryButtonText = Resources.KN039;
                    PrimaryButtonImage = ImageSource.FromFile("icon_externe_link_white.png");
                    PrimaryButtonCommand = UpdateAppCommand;
                    SecondaryButtonText = Resources.KN041;
                    SecondaryButtonCommand = ClosePageCommand;
                    CanClosePage = true;
                    CanUpdateApp = true;
                    break;
                }
            }

            // A non-empty server message replaces the status text for any status; for example, a
            // Blacklisted response with a message shows that message instead of IN096.
            if (!IsNullOrEmpty(_lifecycleResult.Message))
            {
                BodyText = _lifecycleResult.Message;
            }
        }
    }
}
