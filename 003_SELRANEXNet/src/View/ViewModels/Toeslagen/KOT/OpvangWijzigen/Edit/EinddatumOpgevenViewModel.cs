/*
 * Drives the screen where the user gives an end date for the childcare arrangement of the most
 * recent completed change, and optionally says whether the care stops for good after that date.
 * The constructor reads the arrangement id from the last entry of the completed-changes list, then
 * looks up that arrangement and the part-year in force on the start date. Setting EindDatum runs
 * EinddatumChangedCommand, which decides whether a later part-year exists and the stop question
 * must be asked. ValidateInput is the CanExecute of NextCommand. NextStep rewrites the last
 * change's summary lines and submit action, may append a separate stop change, and hands the list
 * back through the completion callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using BraroNix.Analytics;
using SELRANEX.Net.Configuration;
using SELRANEX.Net.Data.Models.Toeslagen;
using SELRANEX.Net.Helpers;
using SELRANEX.Net.Resources;
using SELRANEX.Net.Services;
using SELRANEX.Net.Services.Data;
using SELRANEX.Net.View.Pages.HelpPages;
using SELRANEX.Net.View.ViewModels.Framework;
using Xamarin.Forms;

namespace SELRANEX.Net.View.ViewModels.Toeslagen.KOT.OpvangWijzigen.Edit
{
    public class EinddatumOpgevenViewModel : EditBaseViewModel
    {
        private readonly KotKlantbeeldKindModel _lastKinderopvang;
        /// <summary>
        /// The controller's list, held by reference: this view model edits its last entry and may
        /// add or remove the stop entry, and the same list goes back through _nextAction.
        /// </summary>
        private readonly List<DeelWijzigingViewModel> _completedChanges;
        private readonly KotKlantbeeldInstellingModel _currentOpvang;
        private readonly KotKlantbeeldInstellingDeeljaarModel _currentDeeljaar;
        private readonly int _index;
        private readonly string _id;
        private readonly Action<int, List<DeelWijzigingViewModel>> _nextAction;
        private readonly DateTime _ingangsDatum;
        private DateTime? _einddatum;
        /// <summary>
        /// Created once per instance so that ResetChangeQueueIfNavigated can find and remove a stop
        /// entry added by an earlier press of Next, for example after the user navigated back.
        /// </summary>
        private Guid _changeIdStoppenOpvang;
        private bool _stopDefinitief;
        private DateTime? _minEindDatum;
        private string _vraag;
        private string _information;
        private bool _showInfo;
        private bool _showStopVraag;
        private bool _isValidEinddatum;
        private string _errorText;

        public EinddatumOpgevenViewModel(WijzigingParameters parameters)
            : base(parameters.Kind, parameters.CancelAction)
        {
            _lastKinderopvang = parameters.Kind;
            _completedChanges = parameters.CompletedChanges;
            _index = parameters.Index;
            _nextAction = parameters.CompletedAction;
            _changeIdStoppenOpvang = Guid.NewGuid();
            // The last completed change must hold a string under "Id". Last throws on an empty
            // list, and Single throws unless exactly one Instelling has that id.
            var koiId = parameters.CompletedChanges.Last().Parameters["Id"] as string;
            _currentOpvang = _lastKinderopvang.Instellingen.Single(x => x.Id == koiId);
            _currentDeeljaar = ValidationService.GetDeeljaar(_currentOpvang, parameters.DatumIngang);
            _id = koiId;
            _ingangsDatum = parameters.DatumIngang;
            // The earliest end date offered is the start date of the change.
            MinEindDatum = _ingangsDatum;
            Vraag = string.Format(Resources.Resources.LA138, _lastKinderopvang.VolledigeNaam);
        }

        public string Title => Resources.Resources.LA141;

        public DateTime? EindDatum
        {
            get => _einddatum;
            set
            {
                if (_einddatum == value)
                {
                    return;
                }

                _einddatum = value;
                // Border colour, Next availability and the change command all depend on the date,
                // so their bindings are refreshed along with the date itself.
                OnPropertyChanged(nameof(EntryBorderColor));
                OnPropertyChanged(nameof(NextCommand));
                OnPropertyChanged(nameof(EinddatumChangedCommand));
                OnPropertyChanged();

                // Omdat we de EindDatum.HasValue niet kunnen pakken in de ValidateInput dan simuleren we het...
                EinddatumChangedCommand.Execute(value);
            }
        }

        public DateTime? MinEindDatum
        {
            get => _minEindDatum;
            set
            {
                if (_minEindDatum == value)
                {
                    return;
                }

                _minEindDatum = value;
                OnPropertyChanged();
            }
        }

        public string Vraag
        {
            get => _vraag;
            set
            {
                if (string.Equals(_vraag, value, StringComparison.Ordinal))
                {
                    return;
                }

                _vraag = value;
                OnPropertyChanged();
            }
        }

        public string Information
        {
            get => _information;
            set
            {
                if (string.Equals(_information, value, StringComparison.Ordinal))
                {
                    return;
                }

                _information = value;
                OnPropertyChanged();
            }
        }

        public bool ShowInfo
        {
            get => _showInfo;
            set
            {
                if (_showInfo == value)
                {
                    return;
                }

                _showInfo = value;
                OnPropertyChanged();
            }
        }

        public bool ShowStopVraag
        {
            get => _showStopVraag;

            set
            {
                if (_showStopVraag == value)
                {
                    return;
                }

                _showStopVraag = value;
                // Whether Next is allowed depends on whether the question is visible, so the bound
                // command is fetched again.
                OnPropertyChanged(nameof(NextCommand));
                OnPropertyChanged();
            }
        }

        public bool IsValidEinddatum
        {
            get => _isValidEinddatum;
            set
            {
                if (_isValidEinddatum == value)
                {
                    return;
                }

                _isValidEinddatum = value;
                OnPropertyChanged(nameof(EntryBorderColor));
                OnPropertyChanged(nameof(NextCommand));
                OnPropertyChanged();
            }
        }

        public string ErrorText
        {
            get => _errorText;

            set
            {
                if (string.Equals(_errorText, value, StringComparison.Ordinal))
                {
                    return;
                }

                _errorText = value;
                OnPropertyChanged(nameof(ShowErrorText));
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Derived from ErrorText, so the ErrorText setter raises this name as well.
        /// </summary>
        public bool ShowErrorText => !string.IsNullOrEmpty(ErrorText);

        /// <summary>
        /// The border stays inactive while no date is entered or the entered date is valid. Only an
        /// entered date that failed ValidateInput gets the error border.
        /// </summary>
        public Color EntryBorderColor => !EindDatum.HasValue
                ? (Color)Application.Current.Resources["InactiveColor"]
                : IsValidEinddatum
                    ? (Color)Application.Current.Resources["InactiveColor"]
                    : (Color)Application.Current.Resources["ErrorBorderColor"];

        /// <summary>
        /// Each read builds a new Command whose CanExecute is ValidateInput. Raising
        /// PropertyChanged for NextCommand makes the bound button take the new command and evaluate
        /// it again.
        /// </summary>
        public ICommand NextCommand => new Command(obj => NextStep(), arg => ValidateInput());

        public ICommand HelpCommand => AnalyticsCommandFromTask("WiltUEinddatumOpgeven", () =>
            Navigation.PushModalAsync(new NavigationPage(new EinddatumOpgevenHelpPage { BindingContext = new HelpViewModel(Resources.Resources.LA028) })), null, "HelpInfo");

        public bool ValidateInput()
        {
            if (EindDatum.HasValue)
            {
                // An end date is valid if the Instelling has no DatumUitschrijving set (MinValue)
                // or the date lies strictly before it. With DatumUitschrijving
                // 2024-07-01, 2024-06-30 is valid and 2024-07-01 is not.
                IsValidEinddatum = _currentOpvang.DatumUitschrijving == DateTime.MinValue || EindDatum.Value < _currentOpvang.DatumUitschrijving;
                // When the date is valid the text becomes empty, which hides the message through
                // ShowErrorText. Otherwise the resource text is filled with the entered date in
                // app format.
                ErrorText = IsValidEinddatum ? string.Empty : string.Format(Resources.Resources.FO040, EindDatum.Value.ToAppDateFormat());
                OnPropertyChanged(nameof(ShowErrorText));
                OnPropertyChanged(nameof(EntryBorderColor));
            }

            // Als de stopvraag getoond wordt en er MOET een keuze gemaakt worden...
            var keuze = YesNoOptions.Find(x => x.Selected);
            // A choice only matters while the stop question is shown. With the question shown and
            // no option selected, the result is false even for a valid date. With the question
            // hidden, only the date counts.
            var buttonVisible = ShowStopVraag && keuze != null;

            // Als de een einddatum wordt ingegeven
            return (buttonVisible || !ShowStopVraag) && EindDatum.HasValue && IsValidEinddatum;
        }

        /// <summary>
        /// The radio buttons act as a single selection: every option is cleared, then the tapped
        /// one is set. Ja shows the information text and clears _stopDefinitief. Nee marks the care
        /// as stopping for good, which NextStep turns into an extra change.
        /// </summary>
        public ICommand SelectionChangedCommand => new Command<SelectorItemViewModel>(e =>
        {
            if (Analytics.IsInitialized)
            {
                Analytics.TrackEvent("RadioButtons", "StopNaEinddatumDefinitief?", e.Naam);
            }

            YesNoOptions.ForEach(x => x.Selected = false);
            e.Selected = true;

            ShowInfo = (Options)e.Option == Options.Ja;
            _stopDefinitief = (Options)e.Option == Options.Nee;

            OnPropertyChanged(nameof(NextCommand));
        });

        public ICommand EinddatumChangedCommand => new Command(e =>
        {
            // Hidden first, so that clearing the date leaves the question hidden.
            ShowStopVraag = false;

            if (!EindDatum.HasValue)
            {
                return;
            }

            // The part-year in force on the day after the end date. If there is none, nothing
            // follows the end date and no stop question is needed.
            var further = ValidationService.GetDeeljaar(_currentOpvang, EindDatum.Value.AddDays(1));
            // With SelranexEndYear N, an end date in year N or earlier keeps the question
            // possible, while an end date in year N+1 suppresses it.
            var onderstaandIngangsjaar = EindDatum.Value.Year <= GlobalAppSettings.Settings.ParametersVoorApp.SelranexEndYear;
            // An end date on or after 31 December of the start year, when the next year is past
            // SelranexEndYear, is treated as the end of the supported period, so nothing is asked.
            var wijzigingEindeJaar = EindDatum.Value >= new DateTime(_ingangsDatum.Year, 12, 31) &&
                                     _ingangsDatum.Year + 1 > GlobalAppSettings.Settings.ParametersVoorApp.SelranexEndYear;

            // Als er geen deeljaren zijn na de toekomstige einddatum dan hoeven we niets te tonen.
            if (further == null || !onderstaandIngangsjaar || wijzigingEindeJaar)
            {
                ShowStopVraag = false;
                _stopDefinitief = false;
                OnPropertyChanged(nameof(NextCommand));
                return;
            }

            // Names the arrangement and gives the hours and hourly rate of the following
            // part-year, with the rate formatted to two decimals.
            Information = string.Format(
                    Resources.Resources.IN025,
                    _currentOpvang.Naam,
                    further.AantalUren,
                    further.Uurtarief.ToString("N2"));

            ShowStopVraag = true;
            OnPropertyChanged(nameof(NextCommand));
        });

        /// <summary>
        /// Order matters. Removing an earlier stop entry first makes sure Last in UpdateChange is
        /// the edited change. Adding the stop entry afterwards keeps at most one such entry however
        /// often Next is pressed.
        /// </summary>
        private void NextStep()
        {
            ResetChangeQueueIfNavigated();

            UpdateChange();

            if (_stopDefinitief)
            {
                _completedChanges.Add(MapStopWijziging());
            }

            _nextAction(_index, _completedChanges);
        }

        private void UpdateChange()
        {
            // Each key must be present. The int and double unboxing casts throw if a different
            // type is stored, while the bool? cast yields null.
            var wijziging = _completedChanges.Last();
            var urenPerMaand = (int)wijziging.Parameters["UrenPerMaand"];
            var gaatNaarBasisschool = wijziging.Parameters["GaatNaarBasisschool"] as bool?;
            var uurTarief = (double)wijziging.Parameters["Uurtarief"];

            // Voeg de einddatumregel toe in de samenvatting.
            wijziging.Regels.Find(x => !string.IsNullOrEmpty(x.Label) && x.Label.Equals(Resources.Resources.LA028)).Waarde = EindDatum.Value.ToAppDateFormat();

            // The existing stop line is recognised by a fixed phrase in its value. It is then
            // updated in place, added once, or removed when the user no longer stops, so the
            // summary follows _stopDefinitief.
            var regelStoppen = wijziging.Regels.Find(x => !string.IsNullOrEmpty(x.Waarde) && x.Waarde.Contains("De opvang stopt vanaf"));
            if (_stopDefinitief)
            {
                if (regelStoppen == null)
                {
                    // The stop takes effect on the day after the end date: an end date of day D
                    // shows D+1, in the configured date format.
                    wijziging.Regels.Add(new WijzigingsRegel { Waarde = string.Format(Resources.Resources.LA035, EindDatum.Value.AddDays(1).ToString(GlobalAppSettings.Settings.DateFormat)) });
                }
                else
                {
                    regelStoppen.Waarde = string.Format(Resources.Resources.LA035, EindDatum.Value.AddDays(1).ToString(GlobalAppSettings.Settings.DateFormat));
                }
            }
            else if (!_stopDefinitief && regelStoppen != null)
            {
                wijziging.Regels.Remove(regelStoppen);
            }

            // Clearing the flag makes the controller's Step2Next go on to the next change or the
            // summary instead of opening this screen again.
            wijziging.Parameters["WilEinddatumOpgeven"] = false;

            // Per eerdere wijziging de prijsgegevens aanpassen.
            wijziging.SubmitAction = async () => await PoortInMapperService.Instance.UpdateOpvang(urenPerMaand, _lastKinderopvang.BSN, _ingangsDatum, EindDatum, _id, gaatNaarBasisschool, uurTarief);
        }

        /// <summary>
        /// Builds the extra change starting the day after the end date with zero hours, zero rate
        /// and no end date. It carries this instance's fixed ChangeId so it can be found and
        /// removed again.
        /// </summary>
        private DeelWijzigingViewModel MapStopWijziging()
        {
            return new DeelWijzigingViewModel
            {
                ChangeId = _changeIdStoppenOpvang,
                Parameters = new Dictionary<string, object>
                {
                    { "KoiId", _id },
                    { "Ingangsdatum", EindDatum.Value.AddDays(1) },
                },
                SubmitAction = async () => await PoortInMapperService.Instance.UpdateOpvang(0, _lastKinderopvang.BSN, EindDatum.Value.AddDays(1), null, _id, null, 0d)
            };
        }

        private void ResetChangeQueueIfNavigated()
        {
            if (_completedChanges != null)
            {
                // SingleOrDefault relies on at most one entry having this id, which NextStep keeps
                // by removing before it adds.
                var einddatum = _completedChanges.SingleOrDefault(x => x.ChangeId == _changeIdStoppenOpvang);
                if (einddatum != null)
                {
                    _completedChanges.Remove(einddatum);
                }
            }
        }
    }
}
