/*
 * Drives a wizard page where the user enters an end date for one childcare arrangement and, when a
 * follow-on period exists, answers whether care stops for good after it. The constructor picks the
 * arrangement named by the "Id" parameter of the last completed change. Setting EindDatum runs
 * EinddatumChangedCommand, which decides whether the stop question appears, and ValidateInput
 * gates NextCommand. On Next, the last change in the shared list gets the end date and a new
 * submit action, and an optional separate stop change is appended. The list then goes back through
 * the completion callback with the same index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;
using BraroNix.Analytics;
using SELRANEX.Net.Configuration;
using SELRANEX.Net.Data.Models;
using SELRANEX.Net.Services;
using SELRANEX.Net.Services.Data;
using SELRANEX.Net.Helpers;

namespace SELRANEX.Net.View.ViewModels.Toeslagen.OpvangWijzigen.Edit
{
    public class EinddatumOpgevenViewModel : EditBaseViewModel
    {
        private readonly KlantbeeldKindModel _lastKinderopvang;
        private readonly List<DeelWijzigingViewModel> _completedChanges;
        private readonly KlantbeeldInstellingModel _currentOpvang;
        private readonly KlantbeeldInstellingDeeljaarModel _currentDeeljaar;
        private readonly int _index;
        private readonly string _id;
        private readonly Action<int, List<DeelWijzigingViewModel>> _nextAction;
        private readonly DateTime _ingangsDatum;
        private DateTime? _einddatum;
        /// <summary>
        /// Created once per instance, so a stop change appended on an earlier Next can be found and
        /// removed by ResetChangeQueueIfNavigated before a new one is added.
        /// </summary>
        private Guid _changeIdStoppenOpvang;
        /// <summary>
        /// Set by the yes/no pick and cleared when the stop question cannot apply; it decides
        /// whether NextStep appends a stop change and whether UpdateChange keeps the stop line.
        /// </summary>
        private bool _stopDefinitief = false;
        private DateTime? _minEindDatum;
        private string _vraag;
        private string _information;
        private bool _showInfo;
        private bool _showStopVraag;
        private bool _isValidEinddatum;
        private string _errorText;

        public EinddatumOpgevenViewModel(WijzigingParameters parameters) : base(parameters.Kind, parameters.CancelAction)
        {
            _lastKinderopvang = parameters.Kind;
            _completedChanges = parameters.CompletedChanges;
            _index = parameters.Index;
            _nextAction = parameters.CompletedAction;
            _changeIdStoppenOpvang = Guid.NewGuid();

            // Relies on the previous step having stored the arrangement id under "Id" on the last
            // completed change; an empty list makes Last throw, and Single below throws unless
            // exactly one arrangement has that id.
            var koiId = _completedChanges.Last().Parameters["Id"] as string;
            _currentOpvang = _lastKinderopvang.Instellingen.Single(x => x.Id == koiId);
            _currentDeeljaar = ValidationService.GetDeeljaar(_currentOpvang, parameters.DatumIngang);
            _ingangsDatum = parameters.DatumIngang;

            _id = koiId;
            MinEindDatum = _ingangsDatum;
            
            Vraag = string.Format(Resources.Resources.LA138, _lastKinderopvang.VolledigeNaam);
        }

        public string Title => Resources.Resources.LA141;

        public DateTime? EindDatum
        {
            get => _einddatum;
            set
            {
                if (Equals(_einddatum, value)) return;
                _einddatum = value;
                OnPropertyChanged(nameof(EntryBorderColor));
                OnPropertyChanged(nameof(NextCommand));
                OnPropertyChanged(nameof(EinddatumChangedCommand));
                OnPropertyChanged(nameof(EindDatum));
                // Runs the change handler directly so the stop question is re-evaluated for every
                // new date, including a cleared one.
                EinddatumChangedCommand.Execute(value);
            }
        }

        public DateTime? MinEindDatum
        {
            get => _minEindDatum;
            set
            {
                if (Equals(_minEindDatum, value)) return;
                _minEindDatum = value;
                OnPropertyChanged(nameof(MinEindDatum));
            }
        }

        public string Vraag
        {
            get => _vraag;
            set
            {
                if (string.Equals(_vraag, value, StringComparison.Ordinal)) return;
                _vraag = value;
                OnPropertyChanged(nameof(Vraag));
            }
        }

        public string Information
        {
            get => _information;
            set
            {
                if (string.Equals(_information, value, StringComparison.Ordinal)) return;
                _information = value;
                OnPropertyChanged(nameof(Information));
            }
        }

        public bool ShowInfo
        {
            get => _showInfo;
            set
            {
                if (_showInfo == value) return;
                _showInfo = value;
                OnPropertyChanged(nameof(ShowInfo));
            }
        }

        public bool ShowStopVraag
        {
            get => _showStopVraag;
            set
            {
                if (_showStopVraag == value) return;
                _showStopVraag = value;
                OnPropertyChanged(nameof(NextCommand));
                OnPropertyChanged(nameof(ShowStopVraag));
            }
        }

        public bool IsValidEinddatum
        {
            get => _isValidEinddatum;
            set
            {
                if (_isValidEinddatum == value) return;
                _isValidEinddatum = value;
                OnPropertyChanged(nameof(EntryBorderColor));
                OnPropertyChanged(nameof(NextCommand));
                OnPropertyChanged(nameof(IsValidEinddatum));
            }
        }

        public string ErrorText
        {
            get => _errorText;
            set
            {
                if (string.Equals(_errorText, value, StringComparison.Ordinal)) return;
                _errorText = value;
                OnPropertyChanged(nameof(ShowErrorText));
                OnPropertyChanged(nameof(ErrorText));
            }
        }

        public bool ShowErrorText => !string.IsNullOrEmpty(ErrorText);
        
        /// <summary>
        /// The red border appears only once a date is entered and found invalid; an empty field
        /// keeps the inactive color.
        /// </summary>
        public Color EntryBorderColor => EindDatum.HasValue && !IsValidEinddatum ? (Color) Application.Current.Resources["ErrorBorderColor"] : (Color) Application.Current.Resources["InactiveColor"];

        /// <summary>
        /// A date must be present and valid, and while the stop question is shown one of the yes/no
        /// options must also be selected.
        /// </summary>
        public bool ValidateInput()
        {
            if (EindDatum.HasValue)
            {
                // An unset uitschrijving date sets no limit; otherwise the end date must fall
                // strictly before it; equal dates fail.
                IsValidEinddatum = _currentOpvang.DatumUitschrijving == DateTime.MinValue || EindDatum.Value < _currentOpvang.DatumUitschrijving;
                ErrorText = !IsValidEinddatum ? string.Format(Resources.Resources.FO040, EindDatum.Value.ToAppDateFormat()) : string.Empty;
                OnPropertyChanged(nameof(ShowErrorText));
                OnPropertyChanged(nameof(EntryBorderColor));
            }

            var selectedOption = YesNoOptions.Find(x => x.Selected);
            if ((ShowStopVraag && selectedOption != null) || !ShowStopVraag)
            {
                return EindDatum.HasValue && IsValidEinddatum;
            }

            return false;
        }

        /// <summary>
        /// Each read builds a new Command, so raising NextCommand's change makes the view fetch one
        /// whose CanExecute runs ValidateInput against the current state.
        /// </summary>
        public ICommand NextCommand => new Command(_ => NextStep(), _ => ValidateInput());

        public ICommand SelectionChangedCommand => new Command<SelectorItemViewModel>(e =>
        {
            if (Analytics.IsInitialized) 
                Analytics.TrackEvent("RadioButtons", "StopNaEinddatumDefinitief?", e.Naam);
            YesNoOptions.ForEach(x => x.Selected = false);
            e.Selected = true;
            // Each pick sets both flags, so at most one is true: option 0 shows the information
            // text, option 1 marks the stop as definitive.
            ShowInfo = e.Option == 0;
            _stopDefinitief = e.Option == 1;
            OnPropertyChanged(nameof(NextCommand));
        });

        public ICommand EinddatumChangedCommand => new Command(e =>
        {
            ShowStopVraag = false;
            if (!EindDatum.HasValue) return;

            // The question concerns the period starting the day after the end date; an end date of
            // 30 June looks up the deeljaar for 1 July.
            var newDeeljaar = ValidationService.GetDeeljaar(_currentOpvang, EindDatum.Value.AddDays(1));
            // No question when no period follows, when the end date's year is past the configured
            // end year, or when it reaches 31 December of the start year and the next year is past
            // that limit; with end year 2024 and a 2024 start, 31 December 2024 suppresses it.
            if (newDeeljaar == null || 
                (EindDatum.Value.Year > GlobalAppSettings.Settings.ParametersVoorApp.SelranexEndYear || (EindDatum.Value >= new DateTime(_ingangsDatum.Year, 12, 31) && (_ingangsDatum.Year + 1) > GlobalAppSettings.Settings.ParametersVoorApp.SelranexEndYear)))
            {
                ShowStopVraag = false;
                // Clears an earlier yes answer so a hidden question cannot still add a stop
                // change.
                _stopDefinitief = false;
                OnPropertyChanged(nameof(NextCommand));
                return;
            }

            // Fills the information text with the arrangement name, the follow-on hours and its
            // hourly rate shown with two decimals.
            Information = string.Format(Resources.Resources.IN025, _currentOpvang.Naam, newDeeljaar.AantalUren, newDeeljaar.Uurtarief.ToString("N2"));
            ShowStopVraag = true;
            OnPropertyChanged(nameof(NextCommand));
        });

        /// <summary>
        /// An earlier stop change is removed before the last change is rewritten and a new one may
        /// be added, so returning from the summary never leaves two.
        /// </summary>
        private void NextStep()
        {
            ResetChangeQueueIfNavigated();

            UpdateChange();

            if (_stopDefinitief)
            {
                _completedChanges.Add(MapStopWijziging());
            }

            _nextAction.Invoke(_index, _completedChanges);
        }

        private void UpdateChange()
        {
            var lastChange = _completedChanges.Last();
            
            // The casts unbox, so these keys must hold an int, a bool or null, and a double; a
            // missing key throws KeyNotFoundException.
            var urenPerMaand = (int)lastChange.Parameters["UrenPerMaand"];
            var gaatNaarBasisschool = lastChange.Parameters["GaatNaarBasisschool"] as bool?;
            var uurTarief = (double)lastChange.Parameters["Uurtarief"];
            
            lastChange.Regels
                .Find(x => !string.IsNullOrEmpty(x.Label) && x.Label.Equals(Resources.Resources.LA028))
                .Waarde = EindDatum.Value.ToAppDateFormat();

            // The stop line is found by its text, so the LA035 text must contain "De opvang stopt
            // vanaf" for a later pass to find and update or remove it.
            var changeRegel = lastChange.Regels.Find(x => !string.IsNullOrEmpty(x.Waarde) && x.Waarde.Contains("De opvang stopt vanaf"));

            if (_stopDefinitief)
            {
                if (changeRegel == null)
                {
                    lastChange.Regels.Add(new WijzigingsRegel
                    {
                        Waarde = string.Format(Resources.Resources.LA035, EindDatum.Value.AddDays(1).ToString(GlobalAppSettings.Settings.DateFormat))
                    });
                }
                else
                {
                    changeRegel.Waarde = string.Format(Resources.Resources.LA035, EindDatum.Value.AddDays(1).ToString(GlobalAppSettings.Settings.DateFormat));
                }
            }
            else
            {
                if (!_stopDefinitief && changeRegel != null)
                {
                    lastChange.Regels.Remove(changeRegel);
                }
            }
            
            // Clearing this flag makes the controller's Step2Next move on instead of opening this
            // page again for the same change.
            lastChange.Parameters["WilEinddatumOpgeven"] = false;

            // Hours, school flag and rate are read now, while EindDatum and _id are read through
            // this instance when the action runs.
            lastChange.SubmitAction = async () => await PoortInMapperService.Instance.UpdateOpvang(urenPerMaand, _lastKinderopvang.BSN, _ingangsDatum, EindDatum, _id, gaatNaarBasisschool, uurTarief);
        }

        /// <summary>
        /// Builds the separate change that restarts the arrangement the day after the end date with
        /// zero hours, no end date and a rate of 0; an end date of 30 June gives a start of 1 July.
        /// </summary>
        private DeelWijzigingViewModel MapStopWijziging()
        {
            var item = new DeelWijzigingViewModel
            {
                ChangeId = _changeIdStoppenOpvang,
                Parameters = new Dictionary<string, object>
                {
                    { "KoiId", _id },
                    { "Ingangsdatum", EindDatum.Value.AddDays(1) }
                },
                SubmitAction = async () => await PoortInMapperService.Instance.UpdateOpvang(0, _lastKinderopvang.BSN, EindDatum.Value.AddDays(1), null, _id, null, 0d)
            };
            return item;
        }

        private void ResetChangeQueueIfNavigated()
        {
            //If change already has been submitted and you navigate back to Samenvatting and this step is changed,
            //the previously submitted change shouldn't be submitted anymore. Remove it from the queue.
            if (_completedChanges != null)
            {
                // SingleOrDefault throws if two entries share the id; NextStep removes the old
                // entry before adding, which keeps at most one.
                var it = _completedChanges.SingleOrDefault(x => x.ChangeId == _changeIdStoppenOpvang);
                if (it != null)
                {
                    _completedChanges.Remove(it);
                }
            }
        }
    }
}
