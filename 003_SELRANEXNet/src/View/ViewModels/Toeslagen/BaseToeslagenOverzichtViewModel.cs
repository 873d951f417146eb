/*
 * Holds the bindable state shared by toeslagen overview pages: title, year, total amount, busy and
 * first-load flags, the Personen collection and a different-year message. Each setter returns
 * early on an unchanged value, so the view only hears about real changes. No data is loaded here;
 * the properties are filled from outside. JaarinkomenHelpCommand shows a help popup whose text is
 * built from the string the view passes in.
 */
using SELRANEX.Net.Data.Models.Toeslagen;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Xamarin.Forms;
using SELRANEX.Net.Resources;
using SELRANEX.Net.View.ViewModels.Framework;
using BraroNix.Analytics;
using Rg.Plugins.Popup.Services;
using SELRANEX.Net.View.Pages.Framework;

namespace SELRANEX.Net.View.ViewModels.Toeslagen
{
    public class BaseToeslagenOverzichtViewModel : AbstractViewModel
    {
        private string _pageTitle;
        private bool _hasOpenstaandeMeldingen;
        private int _toeslagjaar;
        private bool _showDifferentYearMessage;
        private string _differentYearMessage;
        private int _totaalbedrag;
        private bool _isBusy;
        private bool _hasLoadedForFirstTime;
        /// <summary>
        /// Replaced as a whole through Personen; because it is an ObservableCollection, adding or
        /// removing items also notifies the view without going through the setter.
        /// </summary>
        private ObservableCollection<PersoonModel> _personen;

        public string PageTitle
        {
            get => _pageTitle;
            set {
                if (string.Equals(_pageTitle, value)) return;

                _pageTitle = value;
                OnPropertyChanged(nameof(PageTitle));
            }
        }

        public bool HasOpenstaandeMeldingen
        {
            get => _hasOpenstaandeMeldingen;
            set {
                if (_hasOpenstaandeMeldingen == value) return;

                _hasOpenstaandeMeldingen = value;
                OnPropertyChanged(nameof(HasOpenstaandeMeldingen));
            }
        }

        public int Toeslagjaar
        {
            get => _toeslagjaar;
            set {
                if (_toeslagjaar == value) return;

                _toeslagjaar = value;
                OnPropertyChanged(nameof(Toeslagjaar));
            }
        }

        public bool ShowDifferentYearMessage
        {
            get => _showDifferentYearMessage;
            set
            { 
                if (_showDifferentYearMessage == value) return;

                _showDifferentYearMessage = value;
                OnPropertyChanged(nameof(ShowDifferentYearMessage));
            }
        }

        public string DifferentYearMessage
        {
            get => _differentYearMessage;
            set {
                if (string.Equals(_differentYearMessage, value)) return;

                _differentYearMessage = value;
                OnPropertyChanged(nameof(DifferentYearMessage));
            }
        }

        /// <summary>
        /// A read-only label taken from the resource table; it never raises a change notification.
        /// </summary>
        public string JaarinkomenLabel => Resources.Resources.LA336;

        public int Totaalbedrag {
            get => _totaalbedrag;
            set {
                if (_totaalbedrag == value) return;

                _totaalbedrag = value;
                OnPropertyChanged(nameof(Totaalbedrag));
            }
        }

        public bool IsBusy
        {
            get => _isBusy;
            set {
                if (_isBusy == value) return;

                _isBusy = value;
                OnPropertyChanged(nameof(IsBusy));
            }
        }

        public bool HasLoadedForFirstTime
        {
            get => _hasLoadedForFirstTime;
            set {
                if (_hasLoadedForFirstTime == value) return;

                _hasLoadedForFirstTime = value;
                OnPropertyChanged(nameof(HasLoadedForFirstTime));
            }
        }

        public ObservableCollection<PersoonModel> Personen
        {
            get => _personen;
            set 
            {
                // Equals compares references for this collection, so assigning the same instance
                // is ignored even if its contents changed, while a new instance always notifies.
                if (Equals(_personen, value)) return;

                _personen = value;
                OnPropertyChanged(nameof(Personen));
            }
        }

        public ICommand JaarinkomenHelpCommand
        {
            get
            {
                // The string the view passes as the command parameter fills the placeholder in the
                // IN110 format string.
                return new Command<string>(async (toeslag) =>
                {
                    // The category is the HelpInfo name itself.
                    Analytics.TrackEvent(AnalyticsCategories.HelpInfo, "JaarinkomenInfo");
                    // The popup's close command pops every popup, not just this one.
                    var viewModel = new GenericPopupViewModel
                    {
                        Title = Resources.Resources.LA336,
                        Image = null,
                        Text = string.Format(Resources.Resources.IN110, toeslag),
                        CloseCommand = new Command(async () => await PopupNavigation.Instance.PopAllAsync()),
                        CloseButtonText = Resources.Resources.KN010
                    };
                    await PopupNavigation.Instance.PushAsync(new GenericPopupPage(viewModel));
                });
            }
        }

        /// <summary>
        /// Passes null to the base view model, as MainViewModel also does.
        /// </summary>
        public BaseToeslagenOverzichtViewModel() : base(null)
        {

        }
    }
}
