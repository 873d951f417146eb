/*
 * Runs the second edit step for one childcare provider in a queue of changes. The constructor
 * picks the provider and its part-year record for the start date, fills in hours, hourly rate and
 * the school answer, and decides which questions each flow shows. The text entries are cleaned up
 * by string properties that feed the integer properties, and every input property raises a change
 * for NextCommand so the bound button runs ValidateInput again. On Next, any earlier result of
 * this step is removed and a new DeelWijzigingViewModel is added, holding display rows, raw
 * parameters and a deferred submit call. The completion callback then receives the step index and
 * the updated list.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;
using BraroNix.Analytics;
using SELRANEX.Net.Configuration;
using SELRANEX.Net.Data.Enums;
using SELRANEX.Net.Data.Models.Toeslagen;
using SELRANEX.Net.Helpers;
using SELRANEX.Net.Resources;
using SELRANEX.Net.Services;
using SELRANEX.Net.Services.Data;
using SELRANEX.Net.View.Pages.Framework;
using SELRANEX.Net.View.Pages.HelpPages;
using SELRANEX.Net.View.ViewModels.Framework;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SELRANEX.Net.View.ViewModels.Toeslagen.KOT.OpvangWijzigen.Edit
{
    public class EditStep2ViewModel : EditBaseViewModel
    {
        private readonly KotKlantbeeldKindModel _lastKinderopvang;
        private readonly List<DeelWijzigingViewModel> _completedChanges;
        /// <summary>
        /// Queue entry for this step; when no new provider is passed in, its Key is matched against
        /// the child's provider Ids.
        /// </summary>
        private readonly KeyValuePair<string, string> _current;
        private readonly KotKlantbeeldInstellingModel _currentOpvang;
        private readonly KotKlantbeeldInstellingDeeljaarModel _currentDeeljaar;
        /// <summary>
        /// Total number of queued changes; CountLabel shows the position text only when this is not
        /// 1.
        /// </summary>
        private readonly int _count;
        /// <summary>
        /// Called by NextStep with this step's index and the shared list of finished changes.
        /// </summary>
        private readonly Action<int, List<DeelWijzigingViewModel>> _completedAction;
        /// <summary>
        /// Identifies this step's result in the shared list, so a later pass through the step
        /// replaces that result instead of adding a second one.
        /// </summary>
        private readonly Guid _changeId;
        /// <summary>
        /// Raw entry texts; their setters clean the text and derive Uurtarief, UurtariefDecimal and
        /// UrenPerMaand from it.
        /// </summary>
        private string _uurtariefAsString;
        private string _uurtariefDecimalAsString;
        private string _urenPerMaandAsString;

        /// <summary>
        /// One-based position in the queue; the constructor reads entry _index - 1, so an index of
        /// 0 would throw.
        /// </summary>
        private int _index;
        private EditFlow _flow;

        private string _title;
        private string _naam;
        private string _id;
        private string _registratienummerTekst;
        private DateTime _ingangsDatum;
        private DateTime? _eindDatum;
        private DateTime _minEindDatum;
        private int _urenPerMaand;
        private int _uurtarief;
        private int _uurtariefDecimal;
        private bool _doesAskEinddatum;
        private bool? _wilEinddatumOpgeven;
        private bool _showActieBerichtOpvanglastenVoorstel;
        private int _voorstelUrenPerMaand;
        private string _voorstelText;
        private string _errorText;
        private bool _showBasisschoolFlowInfoText;
        private bool? _gaatNaarBasisschool;
        private bool _showBasisschoolVraag;
        private string _lrkRbkLabel;
        private string _a11yUurtarief;
        private string _a11yUurtariefDecimal;

        /// <summary>
        /// Requires parameters.ChangeQueue to hold at least _index entries, and parameters.Kind to
        /// hold the queued provider unless nieuweKoi is given.
        /// </summary>
        public EditStep2ViewModel(WijzigingParameters parameters, KotKlantbeeldInstellingModel? nieuweKoi = null) : base(parameters.Kind, parameters.CancelAction)
        {
            _lastKinderopvang = parameters.Kind;
            // A null list from the caller is replaced, so NextStep can always add to it.
            _completedChanges = parameters.CompletedChanges ?? new List<DeelWijzigingViewModel>();
            _completedAction = parameters.CompletedAction;
            _index = parameters.Index;
            _count = parameters.ChangeCount;
            _flow = parameters.Flow;
            // Start flows pass the index plus 100, so step 2 gives ToGuid(102) in those flows and
            // ToGuid(2) in the others.
            _changeId = _flow == EditFlow.OpvangStarten || _flow == EditFlow.OpvangStartenVanuitAdviesFlow ? IntHelper.ToGuid(_index + 100) : IntHelper.ToGuid(_index);
            var queue = parameters.ChangeQueue.ToList();
            _current = queue[_index - 1];
            // A provider passed in takes precedence; otherwise Single throws unless exactly one
            // provider of the child has the queued Id.
            _currentOpvang = nieuweKoi ?? _lastKinderopvang.Instellingen.Single(x => x.Id == _current.Key);
            // The result can be null; every later use checks for that.
            _currentDeeljaar = ValidationService.GetDeeljaar(_currentOpvang, parameters.DatumIngang);
            // The start, school-start, location-action and advice-start flows get LA139; all other
            // flows get LA141.
            Title = _flow == EditFlow.OpvangStarten || _flow == EditFlow.NieuweOpvangInBasisschoolFlow || _flow == EditFlow.ActieberichtOpvanglocatie || _flow == EditFlow.OpvangStartenVanuitAdviesFlow ? Resources.Resources.LA139 : Resources.Resources.LA141;
            IngangsDatum = parameters.DatumIngang;
            EindDatum = parameters.DatumEinde;
            MinEindDatum = parameters.DatumIngang;
            Naam = _currentOpvang.Naam;
            Id = _currentOpvang.Id;
            LrkRbkLabel = BepaalRegistratienummerAfkortingTekst(_currentOpvang.IsBuitenlandseInstelling);
            RegistratienummerTekst = BepaalRegistratienummerLabelTekst(_currentOpvang.IsBuitenlandseInstelling);
            // The info text shows only for host-parent care in the school flow. It also skips the
            // prefill below and forces out-of-school care in GetSoortOpvangString.
            ShowBasisschoolFlowInfoText = _flow == EditFlow.GaatNaarBasisschool && _currentOpvang.InstellingSoort == InstellingSoort.Gastouderopvang;
            // In both school flows the answer is fixed to yes; otherwise it stays unanswered until
            // it is set below or by the user.
            GaatNaarBasisschool = _flow == EditFlow.GaatNaarBasisschool || _flow == EditFlow.NieuweOpvangInBasisschoolFlow ? (bool?)true : null;
            // Only the change flow asks whether an end date is given, and ValidateInput then
            // requires an answer.
            AskForEinddatum = _flow == EditFlow.OpvangWijzigen;
            // The school question is asked for host-parent care outside the two school flows,
            // since those flows already know the answer.
            ShowBasisschoolVraag = _currentOpvang.InstellingSoort == InstellingSoort.Gastouderopvang && _flow != EditFlow.GaatNaarBasisschool && _flow != EditFlow.NieuweOpvangInBasisschoolFlow;
            BasisschoolVraagIsEnabled = BasisschoolVraagEnabled(parameters.DatumIngang, ShowBasisschoolVraag);

            // With the question disabled, the answer comes from the preselected option. If no
            // option is selected, the result is false rather than null, so ValidateInput does not
            // block on it.
            if (BasisschoolVraagIsEnabled == false && _flow != EditFlow.GaatNaarBasisschool && _flow != EditFlow.NieuweOpvangInBasisschoolFlow)
            {
                GaatNaarBasisschool = BasisschoolSelectorOptions.Find(x => x.Selected)?.Option == YesNo.Ja;
            }

            // The proposal shows only in the hours action-message flow, and only when a proposed
            // value came along.
            ShowActieBerichtOpvanglastenVoorstel = _flow == EditFlow.ActieberichtOpvanglasten && !string.IsNullOrEmpty(parameters.VoorstelUrenOpvang);

            if (ShowActieBerichtOpvanglastenVoorstel == true)
            {
                // int.Parse throws on text that is not a whole number.
                VoorstelUrenPerMaand = int.Parse(parameters.VoorstelUrenOpvang);
                // Without a part-year record, the maximum shown in the text is 0.
                int maximaalAantalUren = _currentDeeljaar?.AantalUren ?? 0;
                VoorstelText = string.Format(Resources.Resources.LA120, maximaalAantalUren, VoorstelUrenPerMaand);
            }

            if (_currentDeeljaar != null && ShowBasisschoolFlowInfoText == false)
            {
                // The rate is formatted with two decimals and split at the point: 7.5 becomes
                // "7.50", giving 7 euros and 50 cents; 7.456 rounds to "7.46".
                var uurtarief = _currentDeeljaar.Uurtarief.ToString("N2", CultureInfo.InvariantCulture).Split('.');
                int tarief = int.Parse(uurtarief[0]);
                int tariefDecimaal = int.Parse(uurtarief[1]);

                // While a proposal is shown, hours start at 0 and the entry is empty.
                // ValidateInput therefore fails until the user types hours or takes over the
                // proposal.
                UrenPerMaand = ShowActieBerichtOpvanglastenVoorstel ? 0 : _currentDeeljaar.AantalUren;
                UrenPerMaandAsString = ShowActieBerichtOpvanglastenVoorstel ? string.Empty : UrenPerMaand.ToString();
                Uurtarief = tarief;
                UurtariefDecimal = tariefDecimaal;
                UurtariefAsString = tarief.ToString();
                UurtariefDecimalAsString = tariefDecimaal.ToString("D2");
                A11yUurtarief = $"{Resources.Resources.LA101} is {Uurtarief} euro";
                A11yUurtariefDecimal = $"{Resources.Resources.LA101} decimaal is {UurtariefDecimal} cent";

                // Fills in the school answer from the record's care type: out-of-school care means
                // yes and day care means no; any other type leaves it unanswered.
                if (ShowBasisschoolVraag)
                {
                    if (_currentDeeljaar.OpvangType == KinderopvangType.BuitenschoolseOpvang)
                    {
                        BasisschoolSelectorOptions.Find(x => x.Option == YesNo.Ja).Selected = true;
                        GaatNaarBasisschool = true;
                    }

                    if (_currentDeeljaar.OpvangType == KinderopvangType.Dagopvang)
                    {
                        BasisschoolSelectorOptions.Find(x => x.Option == YesNo.Nee).Selected = true;
                        GaatNaarBasisschool = false;
                    }
                }
            }
        }

        #region properties
        /// <summary>
        /// Each setter returns early on an equal value, so no change is raised; otherwise it also
        /// raises the derived properties that depend on it.
        /// </summary>
        public string Title { get => _title; set { if (string.Equals(_title, value, StringComparison.Ordinal)) return; _title = value; OnPropertyChanged(); } }
        public string Naam { get => _naam; set { if (string.Equals(_naam, value, StringComparison.Ordinal)) return; _naam = value; OnPropertyChanged(nameof(A11yOpvang)); OnPropertyChanged(nameof(NextCommand)); OnPropertyChanged(); } }
        public string Id { get => _id; set { if (string.Equals(_id, value, StringComparison.Ordinal)) return; _id = value; OnPropertyChanged(nameof(A11yRegistratienummer)); OnPropertyChanged(nameof(NextCommand)); OnPropertyChanged(); } }

        /// <summary>
        /// With 3 changes and index 2, the text is LA043 formatted with 2 and 3; a single change
        /// uses LA055 instead.
        /// </summary>
        public string CountLabel => _count != 1 ? string.Format(Resources.Resources.LA043, _index, _count) : Resources.Resources.LA055;
        public string RegistratienummerTekst { get => _registratienummerTekst; set { if (string.Equals(_registratienummerTekst, value, StringComparison.Ordinal)) return; _registratienummerTekst = value; OnPropertyChanged(nameof(A11yRegistratienummer)); OnPropertyChanged(); } }
        public DateTime IngangsDatum { get => _ingangsDatum; private set { if (DateTime.Equals(_ingangsDatum, value)) return; _ingangsDatum = value; OnPropertyChanged(nameof(A11yIngangsdatum)); OnPropertyChanged(nameof(NextCommand)); OnPropertyChanged(); } }
        /// <summary>
        /// Changing the end date raises NextCommand, so the Next button runs ValidateInput again,
        /// and with it EinddatumIsValid.
        /// </summary>
        public DateTime? EindDatum { get => _eindDatum; set { if (Nullable.Equals(_eindDatum, value)) return; _eindDatum = value; OnPropertyChanged(nameof(EntryBorderColor)); OnPropertyChanged(nameof(A11yEinddatum)); OnPropertyChanged(nameof(NextCommand)); OnPropertyChanged(); } }
        public DateTime MinEindDatum { get => _minEindDatum; set { if (DateTime.Equals(_minEindDatum, value)) return; _minEindDatum = value; OnPropertyChanged(); } }
        public int UrenPerMaand { get => _urenPerMaand; set { if (_urenPerMaand == value) return; _urenPerMaand = value; OnPropertyChanged(nameof(A11yUrenPerMaand)); OnPropertyChanged(nameof(NextCommand)); OnPropertyChanged(); } }
        public int Uurtarief { get => _uurtarief; set { if (_uurtarief == value) return; _uurtarief = value; OnPropertyChanged(nameof(NextCommand)); OnPropertyChanged(nameof(A11yUurtarief)); OnPropertyChanged(); } }
        public int UurtariefDecimal { get => _uurtariefDecimal; set { if (_uurtariefDecimal == value) return; _uurtariefDecimal = value; OnPropertyChanged(nameof(NextCommand)); OnPropertyChanged(nameof(A11yUurtariefDecimal)); OnPropertyChanged(); } }
        public bool AskForEinddatum { get => _doesAskEinddatum; set { if (_doesAskEinddatum == value) return; _doesAskEinddatum = value; OnPropertyChanged(nameof(NextCommand)); OnPropertyChanged(); } }
        public bool? WilEinddatumOpgeven { get => _wilEinddatumOpgeven; set { if (_wilEinddatumOpgeven == value) return; _wilEinddatumOpgeven = value; OnPropertyChanged(nameof(NextCommand)); OnPropertyChanged(); } }
        /// <summary>
        /// The error colour shows only when an end date is set and a message exists. An end date
        /// before the start date fails without text, so the border stays inactive in that case.
        /// </summary>
        public Color EntryBorderColor => EindDatum.HasValue && ShowErrorText ? (Color)Application.Current.Resources["ErrorBorderColor"] : (Color)Application.Current.Resources["InactiveColor"];

        public bool ShowActieBerichtOpvanglastenVoorstel { get => _showActieBerichtOpvanglastenVoorstel; set { if (_showActieBerichtOpvanglastenVoorstel == value) return; _showActieBerichtOpvanglastenVoorstel = value; OnPropertyChanged(); } }
        public int VoorstelUrenPerMaand { get => _voorstelUrenPerMaand; set { if (_voorstelUrenPerMaand == value) return; _voorstelUrenPerMaand = value; OnPropertyChanged(nameof(VoorstelUrenOvernemenCommand)); OnPropertyChanged(); } }
        public string VoorstelText { get => _voorstelText; set { if (string.Equals(_voorstelText, value, StringComparison.Ordinal)) return; _voorstelText = value; OnPropertyChanged(); } }

        public string ErrorText { get => _errorText; set { if (string.Equals(_errorText, value, StringComparison.Ordinal)) return; _errorText = value; OnPropertyChanged(nameof(ShowErrorText)); OnPropertyChanged(nameof(EntryBorderColor)); OnPropertyChanged(); } }
        public bool ShowErrorText => !string.IsNullOrEmpty(ErrorText);

        public bool ShowBasisschoolFlowInfoText { get => _showBasisschoolFlowInfoText; set { if (_showBasisschoolFlowInfoText == value) return; _showBasisschoolFlowInfoText = value; OnPropertyChanged(nameof(NextCommand)); OnPropertyChanged(); } }
        public bool? GaatNaarBasisschool { get => _gaatNaarBasisschool; set { if (_gaatNaarBasisschool == value) return; _gaatNaarBasisschool = value; OnPropertyChanged(nameof(SoortOpvang)); OnPropertyChanged(nameof(NextCommand)); OnPropertyChanged(); } }
        public bool ShowBasisschoolVraag { get => _showBasisschoolVraag; set { if (_showBasisschoolVraag == value) return; _showBasisschoolVraag = value; OnPropertyChanged(nameof(NextCommand)); OnPropertyChanged(); } }
        /// <summary>
        /// Raises only its own change.
        /// </summary>
        public string LrkRbkLabel { get => _lrkRbkLabel; set { if (string.Equals(_lrkRbkLabel, value, StringComparison.Ordinal)) return; _lrkRbkLabel = value; OnPropertyChanged(nameof(LrkRbkLabel)); } }

        public string A11yOpvang => CountLabel + " bij " + Naam;
        public string A11yRegistratienummer => RegistratienummerTekst + " is " + Id;
        /// <summary>
        /// ToShortDateString follows the current culture.
        /// </summary>
        public string A11yIngangsdatum => Resources.Resources.LA026 + " is " + IngangsDatum.ToShortDateString();
        public string A11yEinddatum => EindDatum.HasValue ? Resources.Resources.LA028 + " is " + EindDatum.Value.ToShortDateString() : string.Empty;
        public string A11yUrenPerMaand => $"{UrenPerMaand} {Resources.Resources.LA023}";
        public string A11yUurtarief { get => _a11yUurtarief; set { if (string.Equals(_a11yUurtarief, value, StringComparison.Ordinal)) return; _a11yUurtarief = value; OnPropertyChanged(nameof(A11yUurtarief)); } }
        public string A11yUurtariefDecimal { get => _a11yUurtariefDecimal; set { if (string.Equals(_a11yUurtariefDecimal, value, StringComparison.Ordinal)) return; _a11yUurtariefDecimal = value; OnPropertyChanged(nameof(A11yUurtariefDecimal)); } }

        /// <summary>
        /// Cleans the text with FormatUurtarief and stores the cleaned text. Text that does not
        /// parse sets Uurtarief to -1, which fails ValidateInput. The early-return check compares
        /// against the stored, cleaned value.
        /// </summary>
        public string UurtariefAsString { get => _uurtariefAsString; set { if (string.Equals(_uurtariefAsString, value, StringComparison.Ordinal)) return; var number = FormatUurtarief(value); _uurtariefAsString = number; OnPropertyChanged(nameof(NextCommand)); OnPropertyChanged(); Uurtarief = int.TryParse(number, NumberStyles.Any, CultureInfo.InvariantCulture, out var result) ? result : -1; } }
        /// <summary>
        /// Cents that do not parse fall back to 0 rather than -1, so an empty cents entry still
        /// passes when the euros are above 0.
        /// </summary>
        public string UurtariefDecimalAsString { get => _uurtariefDecimalAsString; set { if (string.Equals(_uurtariefDecimalAsString, value, StringComparison.Ordinal)) return; var number = FormatUurtarief(value); _uurtariefDecimalAsString = number; OnPropertyChanged(nameof(NextCommand)); OnPropertyChanged(); UurtariefDecimal = int.TryParse(number, NumberStyles.Any, CultureInfo.InvariantCulture, out var result) ? result : 0; } }
        /// <summary>
        /// Non-digits are stripped, so "12a3" becomes "123" and 123 hours. Empty text, or digits
        /// too long for an int, fail TryParse and set -1, which blocks Next.
        /// </summary>
        public string UrenPerMaandAsString { get => _urenPerMaandAsString; set { if (string.Equals(_urenPerMaandAsString, value, StringComparison.Ordinal)) return; var number = Regex.Replace(value, @"\D", string.Empty); _urenPerMaandAsString = number; OnPropertyChanged(nameof(NextCommand)); OnPropertyChanged(); UrenPerMaand = int.TryParse(number, out var result) ? result : -1; } }

        /// <summary>
        /// Without an answer to the school question, only the provider kind is shown; with one,
        /// LA047 combines the chosen phrase with that kind.
        /// </summary>
        public string SoortOpvang
        {
            get
            {
                if (GaatNaarBasisschool.HasValue)
                {
                    var kindRekentDaarAf = GaatNaarBasisschool.Value ? Resources.Resources.LA037 : Resources.Resources.LA038;
                    return string.Format(Resources.Resources.LA047, kindRekentDaarAf, _currentOpvang.InstellingSoort);
                }

                return _currentOpvang.InstellingSoort.ToString();
            }
        }
        #endregion

        #region commands
        /// <summary>
        /// A new Command is built on every read. Raising a change for NextCommand makes the binding
        /// fetch a fresh one, whose CanExecute calls ValidateInput again.
        /// </summary>
        public ICommand NextCommand => new Command(_ => NextStep(), _ => ValidateInput());

        /// <summary>
        /// Works as a radio group: all options are cleared, the tapped one is selected, and the
        /// answer follows that option.
        /// </summary>
        public ICommand BasisschoolSelectionChangedCommand => new Command<SelectorItemViewModel>(e =>
        {
            Analytics.TrackEvent("RadioButtons", "KindNaarBasisschhool?", (e.Option == YesNo.Ja).ConvertToJaNee());
            BasisschoolSelectorOptions.ForEach(x => x.Selected = false);
            e.Selected = true;
            GaatNaarBasisschool = e.Option == YesNo.Ja;
            OnPropertyChanged(nameof(NextCommand));
        });

        /// <summary>
        /// Uses the same radio pattern for the end-date question; the tracked label is the option's
        /// Naam.
        /// </summary>
        public ICommand EinddatumSelectionChangedCommand => new Command<SelectorItemViewModel>(e =>
        {
            Analytics.TrackEvent("RadioButtons", "EinddatumOpgeven?", e.Naam);
            YesNoOptions.ForEach(x => x.Selected = false);
            e.Selected = true;
            WilEinddatumOpgeven = e.Option == YesNo.Ja;
            OnPropertyChanged(nameof(NextCommand));
        });

        /// <summary>
        /// Goes through the text setter, so the proposal is stored both as text and as
        /// UrenPerMaand.
        /// </summary>
        public ICommand VoorstelUrenOvernemenCommand => new Command(() =>
        {
            UrenPerMaandAsString = VoorstelUrenPerMaand.ToString();
            OnPropertyChanged(nameof(NextCommand));
        });

        public ICommand NaarRekenhulpCommand => AnalyticsCommandFromTask("Naar max aantal uren rekenhulp", Rekenhulp, null, "Button");

        public ICommand UrenPerMaandHelpCommand => AnalyticsCommandFromTask("OpvangUrenPerMaand", () =>
            Navigation.PushModalAsync(new NavigationPage(new UrenPerMaandHelpPage { BindingContext = new HelpViewModel(Resources.Resources.LA023) })), null, "HelpInfo");

        public ICommand EinddatumHelpCommand => AnalyticsCommandFromTask("Einddatum", () =>
            Navigation.PushModalAsync(new NavigationPage(new EinddatumHelpPage { BindingContext = new HelpViewModel(Resources.Resources.LA028) })), null, "HelpInfo");
        #endregion

        /// <summary>
        /// Hours must be 1 to 999, and whole euros 0 to 99 with a total above zero: 0 euros and 50
        /// cents passes, while 0 and 0 fails. EinddatumIsValid runs first, so ErrorText is
        /// refreshed every time CanExecute is queried.
        /// </summary>
        public bool ValidateInput()
        {
            if (!EinddatumIsValid() || (ShowBasisschoolVraag && GaatNaarBasisschool == null) || (AskForEinddatum && WilEinddatumOpgeven == null) || UrenPerMaand <= 0 || UrenPerMaand >= 1000 || Uurtarief < 0 || (Uurtarief <= 0 && UurtariefDecimal <= 0) || Uurtarief >= 100)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Controleert dit steeds als de gebruiker een aanpassing probeert te doen
        /// Als niet geldig, EntryBorderColor wordt aangepast
        /// </summary>
        public bool EinddatumIsValid()
        {
            // Cleared first, so a message from an earlier check disappears once the date is valid
            // or removed.
            ErrorText = string.Empty;
            if (EindDatum != null)
            {
                // voorUitschrijving is true when the provider has no deregistration date, or when
                // the end date falls before it.
                var voorUitschrijving = _currentOpvang.DatumUitschrijving == DateTime.MinValue || EindDatum < _currentOpvang.DatumUitschrijving;
                // The end date fails when it is not before a set deregistration date, or when it
                // falls before the start date.
                // Only the first case sets a message; the second fails without text.
                if (!voorUitschrijving || EindDatum < IngangsDatum)
                {
                    ErrorText = voorUitschrijving ? string.Empty : string.Format(Resources.Resources.FO040, EindDatum.Value.ToAppDateFormat());
                    OnPropertyChanged(nameof(EntryBorderColor));
                    return false;
                }
            }

            return true;
        }

        public DeelWijzigingViewModel MapResult()
        {
            // Rejoins the two entry texts: "7" and "50" give "7.50", which parses as 7.5. If
            // parsing fails, the rate is 0.
            double.TryParse($"{UurtariefAsString}.{UurtariefDecimalAsString}", NumberStyles.Any, CultureInfo.InvariantCulture, out var uurtarief);

            // Regels are the labelled rows for display, and Parameters carries the raw values
            // under fixed keys. The submit lambda reads the properties when it runs, but uses the
            // rate computed here.
            var changeViewModel = new DeelWijzigingViewModel
            {
                ChangeId = _changeId,
                Regels = new List<WijzigingsRegel>
                {
                    new WijzigingsRegel { Label = Resources.Resources.LA055, Waarde = Naam },
                    new WijzigingsRegel { Label = _currentOpvang.IsBuitenlandseInstelling ? Resources.Resources.LA034 : Resources.Resources.LA033, Waarde = Id },
                    new WijzigingsRegel { Label = Resources.Resources.LA046, Waarde = GetSoortOpvangString() },
                    new WijzigingsRegel { Label = Resources.Resources.LA026, Waarde = IngangsDatum.ToAppDateFormat() },
                    new WijzigingsRegel { Label = Resources.Resources.LA028, Waarde = EindDatum?.ToAppDateFormat() },
                    new WijzigingsRegel { Label = Resources.Resources.LA023, Waarde = UrenPerMaand.ToString() },
                    new WijzigingsRegel { Label = Resources.Resources.LA101, Waarde = uurtarief.ToEuroString() },
                },
                Parameters = new Dictionary<string, object>
                {
                    { "EindDatum", EindDatum },
                    { "UrenPerMaand", UrenPerMaand },
                    { "GaatNaarBasisschool", GaatNaarBasisschool },
                    { "Uurtarief", uurtarief },
                    { "Id", Id },
                    { "WilEinddatumOpgeven", WilEinddatumOpgeven },
                    { "OpvangType", _currentDeeljaar?.OpvangType ?? _currentOpvang.KinderopvangType },
                },
                SubmitAction = async () => await PoortInMapperService.Instance.UpdateOpvang(UrenPerMaand, _lastKinderopvang.BSN, IngangsDatum, EindDatum, Id, GaatNaarBasisschool, uurtarief)
            };

            return changeViewModel;
        }

        /// <summary>
        /// Order matters: any earlier result of this step is removed before the new one is added,
        /// so going back and forward leaves one entry for this step. The callback then gets the
        /// updated list.
        /// </summary>
        private void NextStep()
        {
            ResetChangeQueueIfNavigated();
            _completedChanges.Add(MapResult());
            _completedAction(_index, _completedChanges);
        }

        /// <summary>
        /// Opens the calculator address from the settings. Only FeatureNotSupportedException
        /// becomes an alert; other exceptions, such as a malformed address, propagate.
        /// </summary>
        private async Task Rekenhulp()
        {
            try
            {
                await Launcher.OpenAsync(new Uri(GlobalAppSettings.Settings.MaxOpvangUrenRekenhulp));
            }
            catch (FeatureNotSupportedException)
            {
                await Dialogs.AlertAsync(Resources.Resources.IN052, Resources.Resources.FO043, Resources.Resources.KN005);
            }
        }

        private string GetSoortOpvangString()
        {
            // Uses the part-year care type when a record exists, and the provider's care type
            // otherwise.
            var opvangType = _currentDeeljaar == null ? _currentOpvang.KinderopvangType : _currentDeeljaar.OpvangType;

            if (ShowBasisschoolFlowInfoText)
            {
                // In the school info flow, the description always uses out-of-school care,
                // whatever the record says.
                opvangType = KinderopvangType.BuitenschoolseOpvang;
            }

            return BepaalOpvangBeschrijving(_currentOpvang.InstellingSoort.ToString(), opvangType.ToString(), GaatNaarBasisschool);
        }

        /// <summary>
        /// Als de gebruiker gebruik heeft gemaakt van de terug knop, wordt de wijzigingsstap hier gereset
        /// </summary>
        private void ResetChangeQueueIfNavigated()
        {
            // SingleOrDefault throws if two entries share this id; removing before adding in
            // NextStep keeps this step to a single entry.
            if (_completedChanges != null && _completedChanges.SingleOrDefault(x => x.ChangeId == _changeId) is { } result)
            {
                _completedChanges.Remove(result);
            }
        }
    }
}
