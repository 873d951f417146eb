/*
 * Drives the first step of choosing a child-care instelling: the user picks domestic or foreign
 * with a two-option selector, then types or picks a nine-digit registration number, and the view
 * model looks the instelling up and validates it before the next step may run. The constructor
 * sets the labels, preselects the country from the flow, the current opvang or the passed flag,
 * and fills AvailableLrks from the child overview. The search commands run IsElfProef and the
 * duplicate check before ZoekInstelling, which loads Koi and runs ValidateInput. ValidateInput is
 * also the CanExecute of Step1NextCommand, which passes Koi to the next-action callback. Koi,
 * ErrorText, InfoTitle and IsNotElfProof are shared state that the checks set and ResetValues
 * clears, and most failures are also spoken through the accessibility service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;
using BraroNix.Analytics;
using SELRANEX.Net.Configuration;
using SELRANEX.Net.Data.Enums;
using SELRANEX.Net.Data.Models.Toeslagen;
using SELRANEX.Net.DependencyServices;
using SELRANEX.Net.Helpers;
using SELRANEX.Net.Resources;
using SELRANEX.Net.Services;
using SELRANEX.Net.Services.Backend.ApiModel.KBD;
using SELRANEX.Net.Services.Data;
using SELRANEX.Net.View.Pages.Framework;
using SELRANEX.Net.View.ViewModels.Framework;
using Xamarin.Forms;
using Command = Xamarin.Forms.Command;
using Color = Xamarin.Forms.Color;

namespace SELRANEX.Net.View.ViewModels.Toeslagen.KOT.OpvangWijzigen.New
{
    public class NewStep1ViewModel : EditBaseViewModel
    {
        private readonly KotKlantbeeldKindModel _lastKinderopvang;
        private readonly Action<KotKlantbeeldInstellingModel> _nextAction;
        private readonly DateTime _ingangsDatum;
        private readonly IA11yService _a11yService;
        private string _lrk;

        /// <summary>
        /// Registration number offered as the proposal in the ActieberichtOpvanglocatie flow;
        /// VoorstelOvernemenCommand copies it into Lrk.
        /// </summary>
        private string _voorstelIdKoi;

        /// <summary>
        /// Id of the child's current instelling, used to look up _huidigeOpvang in the constructor.
        /// </summary>
        private string _huidigIdKoi;
        private string _registratieNummerAfkorting;
        /// <summary>
        /// Only set in the ActieberichtOpvanglocatie flow, where it labels the current number in
        /// VoorstelText; in other flows it stays null.
        /// </summary>
        private string _huidigeRegistratieNummerAfkorting;
        private KotKlantbeeldInstellingModel _huidigeOpvang;
        private EditFlow _flow;
        
        /// <summary>
        /// Registration numbers entered earlier in the same flow; FindAvailableLrks leaves them out
        /// of the list and RegistratienummerAlreadyUsed rejects them. May be null.
        /// </summary>
        private List<string> _eerderOpgevoerdeLrks;
        /// <summary>
        /// Option 1 starts selected and option 0 marks a foreign instelling (see
        /// SetBuitenlandIndicator). LandSelectionChangedCommand expects exactly one option to be
        /// selected at all times.
        /// </summary>
        private List<SelectorItemViewModel> _buitenlandSelectorOptions = new List<SelectorItemViewModel>
        {
            new SelectorItemViewModel { Option = 1, Naam = Resources.Resources.LA072, Selected = true },
            new SelectorItemViewModel { Option = 0, Naam = Resources.Resources.LA073 }
        };
        private List<KotKlantbeeldInstellingModel> _availableLrks = new List<KotKlantbeeldInstellingModel>();
        private string _title;
        private string _registratienummerTekst;
        private string _registratienummerTekstDagopvang;
        private string _meerInfoA11y;
        private bool _isBasisschoolFlow;
        private KinderopvangInstelling _koi;
        private string _huidigeKoiName;
        private string _huidigeKoiId;
        private bool _isBuitenland;
        private string _infoText;
        private string _infoTitle;
        private string _errorText;
        private bool _isNotElfProof;
        private string _voorstelText;
        private string _voorstelTitel;
        
        public NewStep1ViewModel(KotKlantbeeldKindModel lastKinderopvang, DateTime ingangsDatum, Action cancelAction,
            Action<KotKlantbeeldInstellingModel> nextAction, EditFlow editFlow, string voorstelIdKoi = null, string huidigIdKoi = null, bool isBuitenland = false, List<string> opgevoerdeLrksBasisschoolFlow = null)
            : base(lastKinderopvang, cancelAction)
        {
            _lastKinderopvang = lastKinderopvang;
            _nextAction = nextAction;
            _ingangsDatum = ingangsDatum;
            _a11yService = ServiceContainer.Resolve<IA11yService>();
            _voorstelIdKoi = voorstelIdKoi;
            _huidigIdKoi = huidigIdKoi;
            // Find returns null when huidigIdKoi is null or matches no instelling of this child,
            // so later reads of _huidigeOpvang depend on the flow passing a matching id.
            _huidigeOpvang = _lastKinderopvang.Instellingen.Find(x => x.Id == _huidigIdKoi);
            _flow = editFlow;
            _eerderOpgevoerdeLrks = opgevoerdeLrksBasisschoolFlow;
            // Outside ActieberichtOpvanglocatie the country follows the current opvang and falls
            // back to the current IsBuitenland (false on a new instance); in that flow the
            // isBuitenland argument wins.
            IsBuitenland = _flow != EditFlow.ActieberichtOpvanglocatie ? _huidigeOpvang?.IsBuitenlandseInstelling ?? IsBuitenland : isBuitenland;
            // Keeps the one-selected invariant: clear all options, then mark option 0 for foreign
            // or option 1 for domestic.
            BuitenlandSelectorOptions.ForEach(x => x.Selected = false);
            BuitenlandSelectorOptions.Find(x => x.Option == (IsBuitenland ? 0 : 1)).Selected = true;

            var registratieNummerLabelTekst = BepaalRegistratienummerLabelTekst(IsBuitenland);
            var registratieNummerAfkortingTekst = BepaalRegistratienummerAfkortingTekst(IsBuitenland);

            IsBasisschoolFlow = _flow == EditFlow.GaatNaarBasisschool;
            Title = IsBasisschoolFlow ? Resources.Resources.LA141 : Resources.Resources.LA139;
            RegistratienummerTekst = registratieNummerLabelTekst;
            RegistratienummerTekstDagopvang = registratieNummerLabelTekst + " (" + Resources.Resources.LA038.ToLower() +
                                              ")";
            _registratieNummerAfkorting = BepaalRegistratienummerAfkortingTekst(IsBuitenland);
            MeerInfoA11y = string.Format(Resources.Resources.AC016, _registratieNummerAfkorting);
            // Must run after _ingangsDatum and _eerderOpgevoerdeLrks are assigned, because the
            // list filter reads both.
            FindAvailableLrks();
            
            // The proposal texts are built only in this flow; SetBuitenlandIndicator rebuilds them
            // when the country changes.
            if (_flow == EditFlow.ActieberichtOpvanglocatie)
            {
                BuitenlandSelectorOptions.ForEach(x => x.Selected = false);
                (isBuitenland ? BuitenlandSelectorOptions.Find(x => x.Option == 0) : BuitenlandSelectorOptions.Find(x => x.Option == 1)).Selected = true;
                // Reads _huidigeOpvang without a null check, so in this flow huidigIdKoi has to
                // match one of the child's instellingen.
                var huidigBuitenlandTekst = _huidigeOpvang.IsBuitenlandseInstelling;
                _huidigeRegistratieNummerAfkorting = BepaalRegistratienummerAfkortingTekst(huidigBuitenlandTekst);
                VoorstelText = string.Format(Resources.Resources.LA123, _huidigeRegistratieNummerAfkorting, huidigIdKoi, registratieNummerAfkortingTekst, _voorstelIdKoi, registratieNummerAfkortingTekst);
                VoorstelTitel = string.Format(Resources.Resources.LA122, registratieNummerAfkortingTekst);

            }

            // In the basisschool flow the current instelling is shown next to the entry, and the
            // label gets the LA037 suffix in place of the plain one set above.
            if (IsBasisschoolFlow)
            {
                HuidigeKoiId = _huidigeOpvang.Id;
                HuidigeKoiName = _huidigeOpvang.Naam;
                RegistratienummerTekst = registratieNummerLabelTekst + " (" + Resources.Resources.LA037.ToLower() + ")";
            }
        }
        
        public List<SelectorItemViewModel> BuitenlandSelectorOptions
        {
            get => _buitenlandSelectorOptions;
            set
            {
                if (Equals(_buitenlandSelectorOptions, value))
                {
                    return;
                }

                _buitenlandSelectorOptions = value;
                OnPropertyChanged("BuitenlandSelectorOptions");
            }
        }

        public List<KotKlantbeeldInstellingModel> AvailableLrks
        {
            get => _availableLrks;
            set
            {
                if (Equals(_availableLrks, value))
                {
                    return;
                }

                _availableLrks = value;
                OnPropertyChanged("AvailableLrks");
            }
        }

        /// <summary>
        /// Bound to the registration-number entry. Each change raises Step1NextCommand so the view
        /// fetches a new command and re-evaluates ValidateInput.
        /// </summary>
        public string Lrk
        {
            get => _lrk;
            set
            {
                if (string.Equals(_lrk, value, StringComparison.Ordinal))
                {
                    return;
                }

                if (!string.IsNullOrEmpty(value))
                {
                    // The pattern accepts an optional minus followed by digits only. Any other
                    // value loses its last character, so a letter typed at the end is dropped:
                    // "1234a" becomes "1234".
                    var lrkString = Regex.Match(value, @"^-?\d*$").Success ? value : value.Remove(value.Length - 1);
                    _lrk = lrkString;

                    OnPropertyChanged("Step1NextCommand");
                    OnPropertyChanged();
                }
                else
                {
                    _lrk = value;
                    OnPropertyChanged("Step1NextCommand");
                    OnPropertyChanged();
                }
            }
        }
       

        public string Title
        {
            get => _title;
            set
            {
                if (string.Equals(_title, value, StringComparison.Ordinal))
                {
                    return;
                }

                _title = value;
                OnPropertyChanged();
            }
        }
        public string RegistratienummerTekst
        {
            get => _registratienummerTekst;
            set
            {
                if (string.Equals(_registratienummerTekst, value, StringComparison.Ordinal))
                {
                    return;
                }

                _registratienummerTekst = value;
                OnPropertyChanged();
            }
        }

        public string RegistratienummerTekstDagopvang
        {
            get => _registratienummerTekstDagopvang;
            set
            {
                if (string.Equals(_registratienummerTekstDagopvang, value, StringComparison.Ordinal))
                {
                    return;
                }

                _registratienummerTekstDagopvang = value;
                OnPropertyChanged();
            }
        }

        public string MeerInfoA11y
        {
            get => _meerInfoA11y;
            set
            {
                if (string.Equals(_meerInfoA11y, value, StringComparison.Ordinal))
                {
                    return;
                }

                _meerInfoA11y = value;
                OnPropertyChanged();
            }
        }

        public bool IsBasisschoolFlow
        {
            get => _isBasisschoolFlow;
            set
            {
                if (_isBasisschoolFlow == value)
                {
                    return;
                }

                _isBasisschoolFlow = value;
                OnPropertyChanged();
            }
        }

        public KinderopvangInstelling Koi
        {
            get => _koi;
            set
            {
                if (Equals(_koi, value))
                {
                    return;
                }

                _koi = value;
                OnPropertyChanged("Step1NextCommand");
                OnPropertyChanged();
            }
        }

        public string HuidigeKoiName
        {
            get => _huidigeKoiName;
            set
            {
                if (string.Equals(_huidigeKoiName, value, StringComparison.Ordinal))
                {
                    return;
                }

                _huidigeKoiName = value;
                OnPropertyChanged();
            }
        }

        public string HuidigeKoiId
        {
            get => _huidigeKoiId;
            set
            {
                if (string.Equals(_huidigeKoiId, value, StringComparison.Ordinal))
                {
                    return;
                }

                _huidigeKoiId = value;
                OnPropertyChanged();
            }
        }

        public bool IsBuitenland
        {
            get => _isBuitenland;
            set
            {
                if (_isBuitenland == value)
                {
                    return;
                }

                _isBuitenland = value;
                OnPropertyChanged();
            }
        }

        public string InfoText
        {
            get => _infoText;
            set
            {
                if (string.Equals(_infoText, value, StringComparison.Ordinal))
                {
                    return;
                }

                _infoText = value;
                OnPropertyChanged();
            }
        }

        public string InfoTitle
        {
            get => _infoTitle;
            set
            {
                if (string.Equals(_infoTitle, value, StringComparison.Ordinal))
                {
                    return;
                }

                _infoTitle = value;
                OnPropertyChanged("ShowInfoText");
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Derived from InfoTitle; the InfoTitle setter raises the change for it.
        /// </summary>
        public bool ShowInfoText => !string.IsNullOrEmpty(InfoTitle);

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
                OnPropertyChanged("ShowErrorText");
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Derived from ErrorText; the ErrorText setter raises the change for it, so an empty
        /// string hides the message just as null does.
        /// </summary>
        public bool ShowErrorText => !string.IsNullOrEmpty(ErrorText);

        /// <summary>
        /// Set by the elfproef checks and ManualSearchCommand. The setter also raises
        /// EntryBorderColor so the entry border switches colour.
        /// </summary>
        public bool IsNotElfProof
        {
            get => _isNotElfProof;
            set
            {
                if (_isNotElfProof == value)
                {
                    return;
                }

                _isNotElfProof = value;
                OnPropertyChanged("EntryBorderColor");
                OnPropertyChanged();
            }
        }

        public bool VoorstelVisible => _flow == EditFlow.ActieberichtOpvanglocatie;

        public string VoorstelText
        {
            get => _voorstelText;
            set
            {
                if (string.Equals(_voorstelText, value, StringComparison.Ordinal))
                {
                    return;
                }

                _voorstelText = value;
                OnPropertyChanged();
            }
        }

        public string VoorstelTitel
        {
            get => _voorstelTitel;
            set
            {
                if (string.Equals(_voorstelTitel, value, StringComparison.Ordinal))
                {
                    return;
                }

                _voorstelTitel = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Picks the entry border from application resources: ErrorBorderColor while the number
        /// fails the check, InactiveColor otherwise. Both keys must exist in
        /// Application.Current.Resources.
        /// </summary>
        public Color EntryBorderColor
        {
            get
            {
                if (IsNotElfProof)
                {
                    return (Color)Application.Current.Resources["ErrorBorderColor"];
                }

                return (Color)Application.Current.Resources["InactiveColor"];
            }
        }

        public ICommand Step1NextCommand
        {
            // A new Command is built on every read, so its CanExecute, ValidateInput, runs each
            // time the view re-reads this property after Lrk or Koi change. ValidateInput can set
            // ErrorText while it runs.
            get { return new Command(obj => Step1Next(), ValidateInput); }
        }

        public ICommand LandSelectionChangedCommand
        {
            get
            {
                return new Command<SelectorItemViewModel>(async (e) =>
                {
                    // Tapping the option that is already selected does nothing. Find(x =>
                    // x.Selected) relies on one option always being selected.
                    if (e.Naam.Equals(BuitenlandSelectorOptions.Find(x => x.Selected).Naam))
                    {
                        return;
                    }

                    SetBuitenlandIndicator(e);
                    // Clears Koi, ErrorText and InfoTitle because an instelling found under one
                    // country does not apply under the other.
                    ResetValues();

                    Analytics.TrackEvent("RadioButtons",
                        "OpvangBinnenland?", StringHelper.ConvertToJaNee(e.Option == 1));

                    // The lookup depends on IsBuitenland, so a valid number that is already
                    // entered is searched again right away under the newly chosen country.
                    if (IsElfProef(Lrk) && !RegistratienummerAlreadyUsed(Lrk))
                    {
                        await ZoekInstelling(Lrk);
                    }
                });
            }
        }

        public ICommand LrkChosenCommand
        {
            get
            {
                // Handles a pick from AvailableLrks: the country selector is set to match the
                // picked instelling before its id goes into Lrk.
                return new Command(async obj =>
                {
                    ResetValues();
                    var opvang = (KotKlantbeeldInstellingModel)obj;
                    var currentOption = opvang.IsBuitenlandseInstelling
                        ? BuitenlandSelectorOptions.Find(x => x.Option == 0)
                        : BuitenlandSelectorOptions.Find(x => x.Option == 1);
                    SetBuitenlandIndicator(currentOption);

                    // When Lrk already holds this id, the Lrk setter returns early and raises
                    // nothing, so the search is started directly here.
                    if (!string.IsNullOrEmpty(Lrk) && Lrk.Equals(opvang.Id))
                    {
                        await ZoekInstelling(Lrk);
                    }

                    Lrk = opvang.Id;
                });
            }
        }

        public ICommand AutomaticSearchCommand
        {
            get
            {
                return new Command(async obj =>
                {
                    ResetValues();

                    // Runs on every text change. IsElfProef checks the event's new text, while the
                    // duplicate check reads the Lrk property.
                    if (obj is TextChangedEventArgs newValue && IsElfProef(newValue.NewTextValue) && !RegistratienummerAlreadyUsed(Lrk))
                    {
                        await ZoekInstelling(newValue.NewTextValue);
                    }
                });
            }
        }

        public ICommand ManualSearchCommand
        {
            get
            {
                return new Command(async obj =>
                {
                    ResetValues();

                    // Foreign numbers may be typed shorter and are padded on the left with zeros
                    // to nine characters, e.g. "1234567" becomes "001234567".
                    if (IsBuitenland)
                    {
                        Lrk = Lrk?.PadLeft(9, '0');
                    }

                    if (IsElfProef(Lrk) && !RegistratienummerAlreadyUsed(Lrk))
                    {
                        await ZoekInstelling(Lrk);
                    }
                    else
                    {
                        IsNotElfProof = true;
                        await Task.Delay(1000);
                        _a11yService?.Speak(Resources.Resources.FO003);
                    }
                });
            }
        }

        public ICommand HelpCommand
        {
            get
            {
                return new Command(async (obj) =>
                {
                    // The help page and analytics label follow the selected country: the RBK page
                    // for foreign, the LRK page for domestic.
                    if (IsBuitenland)
                    {
                        Analytics.TrackEvent("HelpInfo",
                            "RegistratienummerRBK");
                        await Navigation.PushModalAsync(new NavigationPage(new Pages.HelpPages
                                .RegistratienummerRbkHelpPage { BindingContext = new HelpViewModel("Registratienummer RBK") }));
                    }
                    else
                    {
                        Analytics.TrackEvent("HelpInfo",
                            "RegistratienummerLRK");
                        await Navigation.PushModalAsync(new NavigationPage(new Pages.HelpPages
                                .RegistratienummerLrkHelpPage { BindingContext = new HelpViewModel("Registratienummer LRK") }));
                    }
                });
            }
        }

        public ICommand VoorstelOvernemenCommand
        {
            get { return new Command(() =>
            {
                // The explicit notification below is raised even when Lrk already equals the
                // proposal, when the setter itself raises nothing.
                Lrk = _voorstelIdKoi;
                OnPropertyChanged("Lrk");
            }); }
        }
        
        /// <summary>
        /// Builds the pick list from the instellingen of every child in the overview, keeping those
        /// active on _ingangsDatum and suited to this child's age and flow.
        /// </summary>
        private void FindAvailableLrks()
        {
            var opvangInGebruik = new List<KotKlantbeeldInstellingModel>();

            foreach (var kind in KotKlantbeeldService.Instance.KotKlantbeeld.Burger.Beschikking.Kinderen)
            {
                opvangInGebruik.AddRange(kind.Instellingen);
            }
            
            // Active means registered on or before the start date and deregistered strictly after
            // it; an instelling that ends on the start date is dropped.
            opvangInGebruik = opvangInGebruik.FindAll(x => _ingangsDatum >= x.DatumInschrijving &&
                                                           _ingangsDatum < x.DatumUitschrijving);

            // The same instelling can appear under several children; grouping by Id keeps only the
            // first record of each.
            opvangInGebruik = opvangInGebruik.GroupBy(x => x.Id).Select(y => y.First()).ToList();
            var age = CalculateAge(_lastKinderopvang.Geboortedatum, _ingangsDatum);

            // The age filter applies only outside the overlap of both ranges. An age of at least
            // the BSO minimum and below the dagopvang maximum keeps every type.
            if (age < GlobalAppSettings.Settings.ParametersVoorApp.MinimumLeeftijdKindBSO ||
                age >= GlobalAppSettings.Settings.ParametersVoorApp.MaximumLeeftijdKindDagopvang)
            {
                // Old enough for BSO, and therefore also past the dagopvang maximum: keep BSO and
                // gastouderopvang.
                if (age >= GlobalAppSettings.Settings.ParametersVoorApp.MinimumLeeftijdKindBSO)
                {
                    opvangInGebruik = opvangInGebruik.FindAll(x =>
                            x.KinderopvangType == KinderopvangType.BuitenschoolseOpvang ||
                            x.InstellingSoort == InstellingSoort.Gastouderopvang);
                }
                else if (age < GlobalAppSettings.Settings.ParametersVoorApp.MaximumLeeftijdKindDagopvang)
                {
                    opvangInGebruik = opvangInGebruik.FindAll(x =>
                        x.KinderopvangType == KinderopvangType.DagopvangPeuterspeelzaal
                        || x.InstellingSoort == InstellingSoort.Gastouderopvang);
                }
            }

            // Removes every id that ValidationService.GetInstellingen returns for this child and
            // start date.
            foreach (var instelling in ValidationService.GetInstellingen(_lastKinderopvang, _ingangsDatum, false, false))
            {
                opvangInGebruik.RemoveAll(x => x.Id == instelling.Id);
            }

            // When adding opvang in the basisschool flow, numbers already entered are left out,
            // and so is dagopvang unless it is gastouderopvang.
            if (_flow == EditFlow.NieuweOpvangInBasisschoolFlow)
            {
                if (_eerderOpgevoerdeLrks != null && _eerderOpgevoerdeLrks.Any())
                {
                    foreach (var lrk in _eerderOpgevoerdeLrks)
                    {
                        opvangInGebruik.RemoveAll(x => x.Id == lrk);
                    }
                }

                opvangInGebruik.RemoveAll(x =>
                    x.KinderopvangType == KinderopvangType.DagopvangPeuterspeelzaal &&
                    x.InstellingSoort != InstellingSoort.Gastouderopvang);
            }

            AvailableLrks = opvangInGebruik;
        }

        private void Step1Next()
        {
            // Only reachable when ValidateInput passed, so Koi is non-null here. The domain
            // instelling is wrapped in a new model for the next step.
            _nextAction.Invoke(new KotKlantbeeldInstellingModel(Koi));
        }

        /// <summary>
        /// Switches the country. It clears every option, selects e, derives IsBuitenland from
        /// option 0, then rebuilds the labels and, in the proposal flow, the proposal texts.
        /// </summary>
        private void SetBuitenlandIndicator(SelectorItemViewModel e)
        {
            BuitenlandSelectorOptions.ForEach(x => { x.Selected = false; });

            e.Selected = true;
            IsBuitenland = e.Option == 0;

            // Resets the label to the plain text, so the basisschool suffix set in the constructor
            // is not added again here.
            RegistratienummerTekst = BepaalRegistratienummerLabelTekst(IsBuitenland);
            _registratieNummerAfkorting = BepaalRegistratienummerAfkortingTekst(IsBuitenland);
            MeerInfoA11y = string.Format(Resources.Resources.AC016, _registratieNummerAfkorting);

            if (_flow == EditFlow.ActieberichtOpvanglocatie)
            {
                VoorstelText = string.Format(Resources.Resources.LA123, _huidigeRegistratieNummerAfkorting, _huidigIdKoi, _registratieNummerAfkorting, _voorstelIdKoi, _registratieNummerAfkorting);
                VoorstelTitel = string.Format(Resources.Resources.LA122, _registratieNummerAfkorting);
            }
            
            // Raised explicitly, so the view refreshes even when the setters above saw an
            // unchanged value and raised nothing.
            OnPropertyChanged("RegistratienummerTekst");
            OnPropertyChanged("VoorstelText");
            OnPropertyChanged("VoorstelTitel");

        }

        /// <summary>
        /// Looks up the instelling by number and country inside a long-running-operation scope that
        /// is disposed when the lookup and checks end.
        /// </summary>
        private async Task ZoekInstelling(string id)
        {
            using (await LongRunningOperation.Start())
            {
                // Setting Koi also raises Step1NextCommand, so the next button updates with the
                // lookup result.
                Koi = await KotKlantbeeldService.Instance.GetInstelling(id, IsBuitenland);

                if (Koi != null)
                {
                    // Info is shown only when every check passes; a failing check has already put
                    // its message in ErrorText.
                    if (ValidateInput(null))
                    {
                        SetOpvangInformatie();
                    }
                }
                else
                {
                    // No instelling found: the message differs for foreign (FO002) and domestic
                    // (FO001) numbers and is also spoken.
                    ErrorText = IsBuitenland ? Resources.Resources.FO002 : Resources.Resources.FO001;
                    _a11yService?.Speak(ErrorText);
                }
            }
        }

        /// <summary>
        /// Fills the info card from Koi and announces the name. Because it is async void, callers
        /// continue before the delay ends; after 1.2 seconds an "Unfocus" message is sent with this
        /// view model as sender.
        /// </summary>
        private async void SetOpvangInformatie()
        {
            // Domestic addresses are street and place on two lines; foreign ones come from
            // GetBuitenlandAdres.
            var adres = IsBuitenland ? GetBuitenlandAdres(Koi) : Koi.Straat + "\n" + Koi.Plaats;
            var opvangBeschrijving = BepaalOpvangBeschrijving(Koi.Soort, Koi.KinderopvangType);

            InfoTitle = Koi.Naam;
            InfoText = adres + "\n" + opvangBeschrijving;

            _a11yService?.Speak(string.Format(Resources.Resources.AC006, Koi.Naam));

            await Task.Delay(1200);
            MessagingCenter.Send(this, "Unfocus");
        }

        private string GetBuitenlandAdres(KinderopvangInstelling koi)
        {
            var adresBuitenland = koi.AdresBuitenland1;

            if (!string.IsNullOrEmpty(koi.AdresBuitenland2))
            {
                adresBuitenland += "\n" + koi.AdresBuitenland2;
            }

            if (!string.IsNullOrEmpty(koi.AdresBuitenland3))
            {
                adresBuitenland += "\n" + koi.AdresBuitenland3;
            }
            
            return adresBuitenland + "\n" + koi.Land;
        }

        /// <summary>
        /// Also the CanExecute of Step1NextCommand, where args is ignored. The &amp;&amp; chain
        /// stops at the first failing check, so only that check's ErrorText is set.
        /// </summary>
        private bool ValidateInput(object args)
        {
            var isValid = Koi != null && IsElfProef(Lrk) && !RegistratienummerAlreadyUsed(Lrk) && KoiIsValid() && KoiDatesAreValid() && KoiMatchesLeeftijdKind();

            // The basisschool flow needs a Kindercentrum offering BSO. A type or soort string that
            // does not parse becomes Onbekend and so fails these checks.
            if (_flow == EditFlow.GaatNaarBasisschool & isValid)
            {
                var typeKoi = Enum.TryParse(Koi.KinderopvangType, out KinderopvangType typeKinderopvang)
                    ? typeKinderopvang
                    : KinderopvangType.Onbekend;
                var soortKoi = Enum.TryParse(Koi.Soort, out InstellingSoort soortInstelling)
                    ? soortInstelling
                    : InstellingSoort.Onbekend;

                // Checked before the type, so a non-Kindercentrum gets FO033 even when its type is
                // also wrong.
                if (soortKoi != InstellingSoort.Kindercentrum)
                {
                    ErrorText = string.Format(Resources.Resources.FO033, _registratieNummerAfkorting, _registratieNummerAfkorting);
                    return false;
                }

                if (typeKoi != KinderopvangType.BuitenschoolseOpvang)
                {
                    ErrorText = string.Format(Resources.Resources.FO034, _registratieNummerAfkorting, _registratieNummerAfkorting);
                    return false;
                }
            }
            else if(_flow == EditFlow.NieuweOpvangInBasisschoolFlow & isValid)
            {
                var typeKoi = Enum.TryParse(Koi.KinderopvangType, out KinderopvangType typeKinderopvang)
                    ? typeKinderopvang
                    : KinderopvangType.Onbekend;
                var soortKoi = Enum.TryParse(Koi.Soort, out InstellingSoort soortInstelling)
                    ? soortInstelling
                    : InstellingSoort.Onbekend;

                // When adding opvang in the basisschool flow, gastouderopvang or BSO passes;
                // anything else gets FO034.
                if (soortKoi != InstellingSoort.Gastouderopvang && typeKoi != KinderopvangType.BuitenschoolseOpvang)
                {
                    ErrorText = string.Format(Resources.Resources.FO034, _registratieNummerAfkorting, _registratieNummerAfkorting);
                    return false;
                }
            }

            return isValid;
        }

        /// <summary>
        /// Checks that the start date lies inside the instelling's registration period: on or after
        /// inschrijving and before uitschrijving.
        /// </summary>
        private bool KoiDatesAreValid()
        {
            // A date that is missing or fails to parse stays DateTime.MinValue. An unparsed
            // inschrijving then passes the first check, and an unparsed uitschrijving counts as
            // open-ended.
            DateTime.TryParse(Koi.DatumInschrijving, out var datumInschrijving);
            DateTime.TryParse(Koi.DatumUitschrijving, out var datumUitschrijving);
            
            if (_ingangsDatum < datumInschrijving)
            {
                ErrorText = string.Format(Resources.Resources.FO012,
                    _ingangsDatum.ToString(GlobalAppSettings.Settings.DateFormat));
                return false;
            }

            if (datumUitschrijving != DateTime.MinValue &&
                _ingangsDatum >= datumUitschrijving)
            {
                ErrorText = string.Format(Resources.Resources.FO013,
                    _ingangsDatum.ToString(GlobalAppSettings.Settings.DateFormat));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Checks the required fields first, then rejects an instelling whose IdKoi matches a
        /// deeljaar that ValidationService.GetDeeljaren returns for this child and date.
        /// </summary>
        private bool KoiIsValid()
        {
            if (string.IsNullOrEmpty(Koi.DatumInschrijving) || string.IsNullOrEmpty(Koi.IdKoi) ||
                string.IsNullOrEmpty(Koi.Naam) || string.IsNullOrEmpty(Koi.Soort)
                || Koi.Soort == Resources.Resources.LA074)
            {
                ErrorText = Resources.Resources.FO011;
                return false;
            }

            if (ValidationService.GetDeeljaren(_lastKinderopvang, _ingangsDatum, false).Find(x => 
                    x != null && !string.IsNullOrEmpty(x.Id) && x.Id.Equals(Koi.IdKoi)) !=
                null)
            {
                ErrorText = string.Format(Resources.Resources.FO042, _lastKinderopvang.VolledigeNaam,
                    _ingangsDatum.ToString(GlobalAppSettings.Settings.DateFormat), _registratieNummerAfkorting);
                // The info card is shown even though validation fails, so the user sees which
                // instelling clashes next to FO042.
                SetOpvangInformatie();
                return false;
            }

            return true;
        }

        /// <summary>
        /// Gastouderopvang passes at any age. BSO needs at least the minimum BSO age,
        /// dagopvang/peuterspeelzaal needs an age below the dagopvang maximum, and other or
        /// unparsed types pass.
        /// </summary>
        private bool KoiMatchesLeeftijdKind()
        {
            if (Enum.TryParse(Koi.Soort, out InstellingSoort soort) && soort == InstellingSoort.Gastouderopvang)
            {
                return true;
            }

            var typeKoi = Enum.TryParse(Koi.KinderopvangType, out KinderopvangType typeKinderopvang)
                ? typeKinderopvang
                : KinderopvangType.Onbekend;
            var age = CalculateAge(_lastKinderopvang.Geboortedatum, _ingangsDatum);
            // The number label in these messages follows the instelling's own Buitenland flag, not
            // the selector.
            var rbk = BepaalRegistratienummerAfkortingTekst(Koi.Buitenland);


            if (typeKoi == KinderopvangType.BuitenschoolseOpvang &&
                age < GlobalAppSettings.Settings.ParametersVoorApp.MinimumLeeftijdKindBSO)
            {
                ErrorText = string.Format(Resources.Resources.FO015, rbk);
                return false;
            }

            if (typeKoi == KinderopvangType.DagopvangPeuterspeelzaal &&
                age >= GlobalAppSettings.Settings.ParametersVoorApp.MaximumLeeftijdKindDagopvang)
            {
                ErrorText = string.Format(Resources.Resources.FO016, rbk);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns true only when the number is in _eerderOpgevoerdeLrks by exact match; it then
        /// also sets and speaks FO046. A null or empty list always gives false.
        /// </summary>
        private bool RegistratienummerAlreadyUsed(string registratienummer)
        {
            if (_eerderOpgevoerdeLrks == null || !_eerderOpgevoerdeLrks.Any())
            {
                return false;
            }

            var isUsed = _eerderOpgevoerdeLrks.Contains(registratienummer);

            if (isUsed)
            {
                var error = string.Format(Resources.Resources.FO046, _lastKinderopvang.VolledigeNaam,
                    _ingangsDatum.ToString(GlobalAppSettings.Settings.DateFormat), _registratieNummerAfkorting);
                _a11yService?.Speak(error);
                ErrorText = error;
            }

            return isUsed;
        }

        /// <summary>
        /// Nine-digit elfproef. A wrong length (including null) is not reported as an error: it
        /// clears the results, resets IsNotElfProof and returns false.
        /// </summary>
        private bool IsElfProef(string registratienummer)
        {
            if (registratienummer?.Length != 9)
            {
                ResetValues();
                IsNotElfProof = false;
                return false;
            }

            // Nine digits always fit in an int, so TryParse fails only on other characters; the
            // IsDigit check also rejects a leading minus, e.g. "-12345678".
            bool nummerIsCijfer = int.TryParse(registratienummer, out var nummer);

            if (!string.IsNullOrEmpty(registratienummer))
            {
                if (registratienummer.Equals("000000000") || !nummerIsCijfer || !registratienummer.All(char.IsDigit))
                {
                    IsNotElfProof = true;
                    _a11yService?.Speak(Resources.Resources.FO003);
                    ErrorText = Resources.Resources.FO003;
                    return false;
                }
            }

            // Weights 9 down to 2 apply to the first eight digits. For "123456782" the sum is
            // 9+16+21+24+25+24+21+16 = 156, and 156 % 11 = 2 matches the last digit, so it passes.
            var multiplier = 9;
            var validatieGetal = 0;

            for (var i = 0; i < 8; i++)
            {
                var cijfer = registratienummer[i];
                validatieGetal = validatieGetal + (int.Parse(cijfer.ToString()) * multiplier);
                multiplier--;
            }

            var laatsteCijfer = int.Parse(registratienummer[8].ToString());

            // A remainder of 10 can never equal a single digit, so such numbers always fail.
            if (validatieGetal % 11 != laatsteCijfer)
            {
                IsNotElfProof = true;
                _a11yService?.Speak(Resources.Resources.FO003);
                ErrorText = Resources.Resources.FO003;
                return false;
            }

            IsNotElfProof = false;
            ErrorText = null;
            return true;
        }

        /// <summary>
        /// Clears the lookup result, error and info card. Setting Koi raises Step1NextCommand, so
        /// the next button is re-evaluated.
        /// </summary>
        private void ResetValues()
        {
            Koi = null;
            ErrorText = string.Empty;
            InfoTitle = string.Empty;
        }
    }
}
