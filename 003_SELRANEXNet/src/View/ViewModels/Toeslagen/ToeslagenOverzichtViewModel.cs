/*
 * Shows the allowances received in the chosen year with their yearly amounts, and switches between
 * the first and last year from the app's parameters. Loading puts the chosen year in the global
 * settings and derives the reference date. It then fetches the received allowances and, one after
 * another, each allowance's own klantbeeld for its amount. After that it sets the different-year
 * message and the payment-date banner and clears the busy flag. Switching year only raises the
 * busy flag, after which the refresh view loads. The detail, settings and income commands all use
 * the reference date of the last load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using BraroNix.Analytics;
using SELRANEX.Net.Configuration;
using SELRANEX.Net.Data.Enums;
using SELRANEX.Net.Helpers;
using SELRANEX.Net.Services;
using SELRANEX.Net.Services.Data;
using SELRANEX.Net.View.Pages.Info;
using SELRANEX.Net.View.Pages.Toeslagen;
using SELRANEX.Net.View.Pages.Toeslagen.Huurtoeslag;
using SELRANEX.Net.View.Pages.Toeslagen.KGB;
using SELRANEX.Net.View.Pages.Toeslagen.Zorgtoeslag;
using SELRANEX.Net.View.ViewModels.Inkomen;
using SELRANEX.Net.View.ViewModels.Toeslagen.Huurtoeslag;
using SELRANEX.Net.View.ViewModels.Toeslagen.KGB;
using SELRANEX.Net.View.ViewModels.Toeslagen.KOT;
using SELRANEX.Net.View.ViewModels.Toeslagen.Zorgtoeslag;
using Xamarin.Forms;

namespace SELRANEX.Net.View.ViewModels.Toeslagen
{
    /// <summary>
    /// The first tab: every allowance received in the chosen year with its yearly amount, the
    /// switch between the years the app covers (ParametersVoorApp), and the entries to the income
    /// change and the settings.
    /// </summary>
    public class ToeslagenOverzichtViewModel : BaseToeslagenOverzichtViewModel
    {
        private List<ToeslagItemViewModel> _ontvangenToeslagen;
        /// <summary>
        /// Starts true, so the income option shows until the first load sets the real value.
        /// </summary>
        private bool _hasToeslagenInChosenYear = true;
        /// <summary>
        /// 0 for the first year, 1 for any other year.
        /// </summary>
        private int _selectedSegment;
        private int _chosenYear;
        /// <summary>
        /// Set only in GetOntvangenToeslagen; until the first load it holds the default DateTime.
        /// </summary>
        private DateTime _peilDatum;
        private bool _showUitbetaalDatumBanner;
        private string _uitbetaalDatumSubtitle;

        public ToeslagenOverzichtViewModel()
        {
            FirstYear = GlobalAppSettings.Settings.ParametersVoorApp.SelranexStartYear;
            LastYear = GlobalAppSettings.Settings.ParametersVoorApp.SelranexEndYear;
            // The start loaded the allowances for the last year the app covers.
            _chosenYear = LastYear;
            // With a first year of 2023 and a last year of 2024 this gives segment 1. When both
            // years are equal it gives 0, and ShowYearSelector is false.
            SelectedSegment = _chosenYear == FirstYear ? 0 : 1;
        }

        public List<ToeslagItemViewModel> OntvangenToeslagen
        {
            get => _ontvangenToeslagen;
            set
            {
                if (Equals(_ontvangenToeslagen, value)) return;
                _ontvangenToeslagen = value;
                OnPropertyChanged(nameof(OntvangenToeslagen));
            }
        }

        public bool HasToeslagenInChosenYear
        {
            get => _hasToeslagenInChosenYear;
            set
            {
                if (_hasToeslagenInChosenYear == value) return;
                _hasToeslagenInChosenYear = value;
                OnPropertyChanged(nameof(HasToeslagenInChosenYear));
                // ShowInkomenOption is derived from this flag, so it is raised with it.
                OnPropertyChanged(nameof(ShowInkomenOption));
            }
        }

        /// <summary>
        /// Depends on _chosenYear, which has no notification of its own; GetOntvangenToeslagen
        /// raises this after each load.
        /// </summary>
        public string NoToeslagenInfoText => $"U krijgt in {_chosenYear} geen toeslagen.";

        public int FirstYear { get; }
        public int LastYear { get; }
        public bool ShowYearSelector => FirstYear != LastYear;
        public string A11YFirstYear => FirstYear.ToString();
        public string A11YLastYear => LastYear.ToString();

        public int SelectedSegment
        {
            get => _selectedSegment;
            set
            {
                if (_selectedSegment == value) return;
                _selectedSegment = value;
                OnPropertyChanged(nameof(SelectedSegment));
            }
        }

        public bool ShowUitbetaalDatumBanner
        {
            get => _showUitbetaalDatumBanner;
            set
            {
                if (_showUitbetaalDatumBanner == value) return;
                _showUitbetaalDatumBanner = value;
                OnPropertyChanged(nameof(ShowUitbetaalDatumBanner));
            }
        }

        public string UitbetaalDatumTitle => Resources.Resources.LA086;

        public string UitbetaalDatumSubtitle
        {
            get => _uitbetaalDatumSubtitle;
            set
            {
                if (string.Equals(_uitbetaalDatumSubtitle, value)) return;
                _uitbetaalDatumSubtitle = value;
                OnPropertyChanged(nameof(UitbetaalDatumSubtitle));
            }
        }

        /// <summary>
        /// Nothing in the code says when to offer applying for an allowance, and the banner has
        /// no action, so it stays hidden.
        /// </summary>
        public bool ShowToeslagAanvragenBanner => false;

        public bool ShowInkomenOption => HasToeslagenInChosenYear;

        public string JaarinkomenTitle => Resources.Resources.LA069;

        public ICommand ToeslagSelectedCommand => new Command<Toeslag>(async toeslag =>
        {
            // A row without details (co-resident for rent allowance) has no arrow and no page.
            if (OntvangenToeslagen?.FirstOrDefault(x => x.Toeslag == toeslag)?.CanNavigateToDetails == false) return;

            Page page;
            switch (toeslag)
            {
                case Toeslag.Kinderopvangtoeslag:
                    page = new KotOverzichtPage { BindingContext = new KotOverzichtViewModel(_peilDatum) };
                    break;
                case Toeslag.Zorgtoeslag:
                    page = new ZorgtoeslagOverzichtPage { BindingContext = new ZorgtoeslagOverzichtViewModel(_peilDatum) };
                    break;
                case Toeslag.Huurtoeslag:
                    page = new HuurtoeslagOverzichtPage { BindingContext = new HuurtoeslagOverzichtViewModel(_peilDatum) };
                    break;
                // Any value not matched above, including KindgebondenBudget, opens the KGB
                // overview.
                default:
                    page = new KgbOverzichtPage { BindingContext = new KgbOverzichtViewModel(_peilDatum) };
                    break;
            }

            await Navigation.PushAsync(page);
        });

        public ICommand InstellingenCommand => new Command(async () => await Navigation.PushAsync(new OverigPage()));

        public ICommand InkomenWijzigenCommand => new Command(async () =>
        {
            var controller = new InkomenWijzigenController();
            await Navigation.PushAsync(controller.StartFromToeslagenOverzicht(_peilDatum));
        });

        public ICommand RefreshCommand => new Command(async () => await GetOntvangenToeslagen());

        /// <summary>
        /// The argument is the year itself, not the segment index. Tapping 2023 while 2024 is
        /// chosen sets segment 0 and raises the busy flag, and the refresh view then reloads for
        /// 2023.
        /// </summary>
        public ICommand SelectSegmentCommand => new Command<int>(async year =>
        {
            if (year == _chosenYear) return;

            _chosenYear = year;
            SelectedSegment = year == FirstYear ? 0 : 1;
            IsBusy = true;
        });

        public override async void OnAppearing()
        {
            base.OnAppearing();
            // As on the other overviews: the first appearance raises the busy flag, which makes
            // the refresh view load; later appearances reload directly.
            if (HasLoadedForFirstTime)
            {
                await GetOntvangenToeslagen();
            }
            else
            {
                IsBusy = true;
            }
        }

        private async Task GetOntvangenToeslagen()
        {
            // The overview pages read the chosen year from the settings.
            GlobalAppSettings.Settings.ChosenYear = _chosenYear;
            // Every klantbeeld call below and every detail page opened afterwards use this date.
            _peilDatum = _chosenYear.YearToPeildatum();

            try
            {
                await OntvangenToeslagenService.Instance.GetOntvangenToeslagen(_peilDatum, false);
                var ontvangen = OntvangenToeslagenService.Instance.OntvangenToeslagen;
                if (ontvangen != null)
                {
                    HasOpenstaandeMeldingen = ontvangen.MeldingenInBehandeling;
                    // True only when the service reports an allowance this year and the list is
                    // non-empty.
                    HasToeslagenInChosenYear = ontvangen.HeeftToeslagDitJaar && ontvangen.LopendeToeslagen != null && ontvangen.LopendeToeslagen.Any();
                    var toeslagen = new List<ToeslagItemViewModel>();
                    // A null list yields no rows, so the overview is emptied.
                    foreach (var toeslag in ontvangen.LopendeToeslagen ?? new List<Toeslag>())
                    {
                        // A co-resident for rent allowance gets a row without an amount and cannot
                        // open details.
                        bool alleenMedebewoner = toeslag == Toeslag.Huurtoeslag && ontvangen.IsMedebewonerBijHuurtoeslag;
                        // Amounts are awaited one at a time, so each allowance's klantbeeld is
                        // loaded in list order.
                        int? jaarbedrag = alleenMedebewoner ? null : await GetJaarbedrag(toeslag);
                        toeslagen.Add(new ToeslagItemViewModel
                        {
                            Toeslag = toeslag,
                            Title = toeslag.ToString().CamelCaseToSentenceCase(),
                            Icon = "icon_jaarbedrag_" + toeslag.ToString().ToLowerInvariant(),
                            SubTitle = jaarbedrag?.ToEuroString(),
                            ShowSubTitle = jaarbedrag.HasValue,
                            CanNavigateToDetails = !alleenMedebewoner
                        });
                    }

                    // A new list instance always differs by reference, so the setter notifies the
                    // view.
                    OntvangenToeslagen = toeslagen;
                }
            }
            catch (KlantbeeldException ex)
            {
                ((App)Application.Current).BusinessLayer.HandleKlantbeeldException(ex);
            }

            // The message appears whenever the reference date falls in a year other than the
            // current one.
            ShowDifferentYearMessage = _peilDatum.Year != DateTimeService.Instance.Now.Year;
            DifferentYearMessage = string.Format(Resources.Resources.LA108, _peilDatum.ToAppDateFormat());
            OnPropertyChanged(nameof(NoToeslagenInfoText));

            var uitbetaaldatum = UitbetaaldataService.GetNextUitbetaaldatum();
            // The banner needs allowances in the chosen year, a payment date other than default
            // (meaning none was returned) and the chosen year to be the current year.
            ShowUitbetaalDatumBanner = HasToeslagenInChosenYear && uitbetaaldatum != default && _chosenYear == DateTimeService.Instance.Now.Year;
            UitbetaalDatumSubtitle = uitbetaaldatum.ToAppDateFormat();

            // Reached after a KlantbeeldException as well, so the busy indicator always stops.
            // Setting HasLoadedForFirstTime makes later appearances reload directly.
            IsBusy = false;
            HasLoadedForFirstTime = true;
        }

        /// <summary>
        /// The yearly amount from the allowance's own klantbeeld on the reference date; null when
        /// it could not be loaded.
        /// </summary>
        private async Task<int?> GetJaarbedrag(Toeslag toeslag)
        {
            try
            {
                // Each service stores its klantbeeld on its singleton instance, and the amount is
                // read from there after the await.
                switch (toeslag)
                {
                    case Toeslag.Zorgtoeslag:
                        await ZorgtoeslagKlantbeeldService.Instance.GetZorgtoeslagKlantbeeld(_peilDatum);
                        return ZorgtoeslagKlantbeeldService.Instance.ZorgtoeslagKlantbeeld?.Jaarbedrag;
                    case Toeslag.Huurtoeslag:
                        await HuurtoeslagKlantbeeldService.Instance.GetHuurtoeslagKlantbeeld(_peilDatum);
                        return HuurtoeslagKlantbeeldService.Instance.HuurtoeslagKlantbeeld?.Jaarbedrag;
                    case Toeslag.KindgebondenBudget:
                        await KgbKlantbeeldService.Instance.GetKgbKlantbeeld(_peilDatum);
                        return KgbKlantbeeldService.Instance.KgbKlantbeeld?.Jaarbedrag;
                    default:
                        await KotKlantbeeldService.Instance.GetOrRefreshKotKlantbeeld(_peilDatum.ToAppDateFormat());
                        var kot = KotKlantbeeldService.Instance.KotKlantbeeld;
                        // Null when there is no KOT klantbeeld or no childcare allowance this
                        // year.
                        return kot == null || kot.GeenKotDitJaar ? (int?)null : kot.Burger.Beschikking.JaarbedragToeslag;
                }
            }
            catch (KlantbeeldException)
            {
                // A failure affects only this allowance's amount: its row gets no subtitle, while
                // the other rows still load.
                return null;
            }
        }
    }

    /// <summary>
    /// One row of the allowances overview.
    /// </summary>
    public class ToeslagItemViewModel
    {
        /// <summary>
        /// ToeslagSelectedCommand finds the row through this value to decide whether navigation is
        /// allowed.
        /// </summary>
        public Toeslag Toeslag { get; set; }
        public ImageSource Icon { get; set; }
        public string Title { get; set; }
        public string SubTitle { get; set; }
        /// <summary>
        /// Follows whether an amount was loaded; a row without one hides its subtitle.
        /// </summary>
        public bool ShowSubTitle { get; set; }
        public bool CanNavigateToDetails { get; set; }
    }
}
