using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using BraroNix.Analytics;
using SELRANEX.Net.Configuration;
using SELRANEX.Net.Data.Entities;
using SELRANEX.Net.Services.Data;
using SELRANEX.Net.View.ViewModels.Framework;
using SELRANEX.Net.View.ViewModels.Toeslagen;
using Xamarin.Essentials;
using Xamarin.Forms;
using static System.String;

namespace SELRANEX.Net.View.ViewModels.Inkomen
{
    using Resources = SELRANEX.Net.Resources.Resources;

    /// <summary>
    /// ViewModel voor fiscaal inkomen aanpassen. Eerst moet opgegeven worden of inkomen van <see cref="BelastingJaar"/> of <see cref="BelastingJaar"/>+1 aangepast wordt.
    /// </summary>
    public class InkomenJaarVraagViewModel : AbstractViewModel
    {
        private string _pageTitle;
        private string _jaarVraag;
        /// <summary>
        /// Option 0 is SelranexEndYear and option 1 the year after; Volgende parses Naam back into the
        /// year, so Naam must stay a plain integer string.
        /// </summary>
        private List<SelectorItemViewModel> _selectorOptions = new List<SelectorItemViewModel>
        {
            new SelectorItemViewModel
            {
                Naam = GlobalAppSettings.Settings.ParametersVoorApp.SelranexEndYear.ToString(),
                Option = 0
            },
            new SelectorItemViewModel
            {
                Naam = (GlobalAppSettings.Settings.ParametersVoorApp.SelranexEndYear + 1).ToString(),
                Option = 1
            },
        };

        private readonly Action<int> _completedAction;
        private readonly Action _cancelAction;

        /// <param name="gekozen">Bevat de bsn en jaar die aangepast wordt.</param>
        /// <param name="completedAction">De actie die uitgevoerd moet worden bij een aanpassing van het jaar.</param>
        /// <param name="cancelAction">De actie die uitgevoerd moet worden als dit proces afgebroken wordt.</param>
        public InkomenJaarVraagViewModel(Selector gekozen, Action<int> completedAction, Action cancelAction) : base(null)
        {
            _completedAction = completedAction;
            _cancelAction = cancelAction;

            PageTitle = Resources.LA069;

            // The logged-in citizen gets a question worded in the first person with ChosenYear;
            // anyone else gets their name and own year from the selector.
            if (gekozen.BSN == InkomenService.Instance.Inkomens.IngelogdeBurger.BSN)
            {
                JaarVraag = string.Format(Resources.LA100, GlobalAppSettings.Settings.ChosenYear);
            }
            else
            {
                JaarVraag = string.Format(Resources.LA008, gekozen.Naam, gekozen.Jaar);
            }
        }

        public List<SelectorItemViewModel> SelectorOptions
        {
            get => _selectorOptions;
            set
            {
                if (Equals(_selectorOptions, value))
                {
                    return;
                }

                // Raises the command names as well, so the Next button re-evaluates whether an
                // option is selected.
                RefreshView(ref _selectorOptions, value, nameof(SelectionChangedCommand));
                RefreshView(ref _selectorOptions, value, nameof(Volgende));
                RefreshView(ref _selectorOptions, value, nameof(SelectorOptions));
            }
        }

        /// <summary>
        /// Definieert de inhoud van de paginatitel
        /// </summary>
        public string PageTitle
        {
            get => _pageTitle;
            private set
            {
                if (string.Equals(_pageTitle, value, StringComparison.Ordinal))
                {
                    return;
                }

                RefreshView(ref _pageTitle, value, nameof(PageTitle));
            }
        }

        public string JaarVraag
        {
            get => _jaarVraag;
            set
            {
                if (string.Equals(_jaarVraag, value, StringComparison.Ordinal))
                {
                    return;
                }

                RefreshView(ref _jaarVraag, value, nameof(JaarVraag));
            }
        }

        public ICommand SelectionChangedCommand => new Command<SelectorItemViewModel>(e =>
        {
            Analytics.TrackEvent("RadioButtons", "WelkJaarInkomenWijzigen?", e.Naam);
            // Clears every option first, so at most one year stays selected.
            SelectorOptions.ForEach(x => { x.Selected = false; });
            e.Selected = true;
            // Makes the view fetch Volgende again; its new Command re-evaluates CanExecute against
            // the new selection.
            OnPropertyChanged(nameof(Volgende));
        });

        public ICommand Annuleren => new Command(() => { _cancelAction.Invoke(); });

        public ICommand Volgende => new Command(obj =>
        {
            // Safe to take Naam here because CanExecute below allows the command only when some
            // option is selected.
            var chosenyear = SelectorOptions.Find(x => x.Selected).Naam;

            _completedAction.Invoke(int.Parse(chosenyear));
        }, arg => SelectorOptions.Any(x => x.Selected));
    }
}
