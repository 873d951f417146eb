/*
 * Backs an income overview page for a given peildatum. Each time the page appears, it loads
 * incomes through InkomenService and maps the logged-in citizen and the BetrokkenenOpPeildatum
 * people into CurrentPersonen, and the BetrokkenenNietOpPeildatum people into PreviousPersonen.
 * During that mapping it also sets the open-notice flag and the earlier-counted visibility flag.
 * Volgende returns control to the caller through the completion action passed to the constructor.
 * Two help commands open modal help pages that reuse this page's texts. A KlantbeeldException from
 * loading goes to the business layer, while mapping errors are only reported to analytics, so the
 * page stays open in both cases.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using BraroNix.Analytics;
using SELRANEX.Net.Configuration;
using SELRANEX.Net.Data.Models.Toeslagen;
using SELRANEX.Net.Helpers;
using SELRANEX.Net.Resources;
using SELRANEX.Net.Services.Data;
using SELRANEX.Net.View.Pages.HelpPages;
using SELRANEX.Net.View.ViewModels.Framework;
using Xamarin.Forms;

namespace SELRANEX.Net.View.ViewModels.Inkomen
{
    public class InkomenOverzichtViewModel : AbstractViewModel
    {
        /// <summary>
        /// Invoked by Volgende; InkomenWijzigenController passes StartInkomenFlow here.
        /// </summary>
        readonly Action _completedAction;
        private readonly DateTime _peildatum;
        private string _pageTitle;
        private string _eerderMeegeteldText;
        private bool _hasOpenstaandeMeldingen;
        private bool _showEerderMeegeteld;
        private ObservableCollection<PersoonModel> _currentPersonen;
        private ObservableCollection<PersoonModel> _previousPersonen;


        public InkomenOverzichtViewModel(DateTime peildatum, Action completedAction)
        {
            _peildatum = peildatum;
            _completedAction = completedAction;

            // Both texts are formatted once here. The title uses the globally chosen year rather
            // than the year of peildatum, and the second text embeds peildatum in app date format.
            PageTitle = string.Format(Resources.Resources.LA070, GlobalAppSettings.Settings.ChosenYear);
            EerderMeegeteldText = string.Format(Resources.Resources.LA364, peildatum.ToAppDateFormat());
        }

        public string PageTitle
        {
            get => _pageTitle;
            set
            {
                if (string.Equals(_pageTitle, value, StringComparison.Ordinal))
                    return;
                _pageTitle = value;
                OnPropertyChanged(nameof(PageTitle));
            }
        }

        public string EerderMeegeteldText
        {
            get => _eerderMeegeteldText;
            set
            {
                if (string.Equals(_eerderMeegeteldText, value, StringComparison.Ordinal))
                    return;
                _eerderMeegeteldText = value;
                OnPropertyChanged(nameof(EerderMeegeteldText));
            }
        }

        public bool HasOpenstaandeMeldingen
        {
            get => _hasOpenstaandeMeldingen;
            set
            {
                if (_hasOpenstaandeMeldingen == value)
                    return;
                _hasOpenstaandeMeldingen = value;
                OnPropertyChanged(nameof(HasOpenstaandeMeldingen));
            }
        }

        public bool ShowEerderMeegeteld
        {
            get => _showEerderMeegeteld;
            set
            {
                if (_showEerderMeegeteld == value)
                    return;
                _showEerderMeegeteld = value;
                OnPropertyChanged(nameof(ShowEerderMeegeteld));
            }
        }
        

        public ObservableCollection<PersoonModel> CurrentPersonen
        {
            get => _currentPersonen;
            set
            {
                if (Equals(_currentPersonen, value))
                    return;
                _currentPersonen = value;
                OnPropertyChanged(nameof(CurrentPersonen));
            }
        }
        public ObservableCollection<PersoonModel> PreviousPersonen
        {
            get => _previousPersonen;
            set
            {
                if (Equals(_previousPersonen, value))
                    return;
                _previousPersonen = value;
                OnPropertyChanged(nameof(PreviousPersonen));
            }
        }

        /// <summary>
        /// Has no CanExecute, so it is enabled even before the incomes have been loaded.
        /// </summary>
        public ICommand Volgende => new Command(obj =>
        {
            _completedAction();
        });


        /// <summary>
        /// Tracks an analytics event, then pushes the help page modally inside its own
        /// NavigationPage. Its view model gets this page's EerderMeegeteldText and a text formatted
        /// with the chosen year.
        /// </summary>
        public ICommand EerderMeegeteldHelpCommand => new Command(async obj =>
        {
            Analytics.TrackEvent("HelpInfo", "EerderMeegeteldInfo");
            await Navigation.PushModalAsync(new NavigationPage(new EerderMeegeteldHelpPage
            {
                BindingContext = new HelpViewModel(EerderMeegeteldText, string.Format(SELRANEX.Net.Resources.Resources.IN112, GlobalAppSettings.Settings.ChosenYear))
            }));
        });

        public ICommand JaarinkomenHelpCommand => new Command(async obj =>
        {
            Analytics.TrackEvent("HelpInfo", "JaarinkomenInfo");
            await Navigation.PushModalAsync(new NavigationPage(new JaarinkomenHelpPage() { BindingContext = new HelpViewModel(PageTitle, null) }));
        });
        
        /// <summary>
        /// Runs on every appearance, so returning to this page reloads and remaps the incomes.
        /// </summary>
        public override async void OnAppearing()
        {
            base.OnAppearing();
            await GetInkomens();
        }

        private async Task GetInkomens()
        {
            try
            {
                // When the service throws a KlantbeeldException, the business layer handles it and
                // execution still continues to the mapping, using whatever Inkomens the service
                // currently holds.
                await InkomenService.Instance.GetInkomens(_peildatum);
            }
            catch (KlantbeeldException e)
            {
                ((App) Application.Current).BusinessLayer.HandleKlantbeeldException(e);
            }

            try
            {
                // The broad catch reports any mapping failure as a handled exception. The
                // null-coalescing operators keep every dictionary value a string, using an empty
                // string when a part is missing.
                MapPeople(InkomenService.Instance.Inkomens);
            }
            catch (Exception mapPeopleException)
            {
                Analytics.TrackHandledException(mapPeopleException, new Dictionary<string, string>
                {
                    { "Method", "MapPeople" },
                    { "ExceptionMessage", mapPeopleException.Message ?? "" },
                    { "StackTrace", mapPeopleException.StackTrace ?? "" },
                    { "InnerException", $"{mapPeopleException.InnerException}" },
                    { "InnerException StackTrace", mapPeopleException.InnerException?.StackTrace ?? "" },
                });
            }
            
        }

        private void MapPeople(InkomensModel inkomensModel)
        {
            // CurrentPersonen is rebuilt on every call, with the logged-in citizen first and then
            // the on-date people in their order. Example: a citizen with two on-date people and
            // one other person gives three entries here, one in PreviousPersonen, and
            // ShowEerderMeegeteld set to true.
            HasOpenstaandeMeldingen = inkomensModel.MeldingenInBehandeling;
            CurrentPersonen = new ObservableCollection<PersoonModel>
            {
                inkomensModel.IngelogdeBurger
            };
            if (inkomensModel.BetrokkenenOpPeildatum != null &&
                inkomensModel.BetrokkenenOpPeildatum.Any())
            {
                inkomensModel.BetrokkenenOpPeildatum.ForEach(CurrentPersonen.Add);
            }

            // PreviousPersonen is replaced only when that list has entries; otherwise the
            // collection from an earlier load stays, and ShowEerderMeegeteld follows whichever
            // collection is current.
            if (inkomensModel.BetrokkenenNietOpPeildatum != null &&
                inkomensModel.BetrokkenenNietOpPeildatum.Any())
            {
                PreviousPersonen = new ObservableCollection<PersoonModel>();
                inkomensModel.BetrokkenenNietOpPeildatum.ForEach(PreviousPersonen.Add);
            }

            ShowEerderMeegeteld = PreviousPersonen != null && PreviousPersonen.Any();
        }
    }
}
