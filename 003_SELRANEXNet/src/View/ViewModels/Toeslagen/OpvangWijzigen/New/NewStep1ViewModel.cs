/*
 * Drives the first step of adding or changing a child's childcare institution: the user enters or
 * picks a nine-digit registration number, the view model checks it and looks it up, shows the
 * institution's name and address, and hands the result to the next step. Input arrives through the
 * Lrk property and the search, selector and pick commands, which run the number check, the
 * duplicate check and then ZoekInstelling. ZoekInstelling stores the found institution in Koi and
 * runs ValidateInput, which also serves as the CanExecute of Step1NextCommand. Errors and status
 * go to ErrorText, InfoTitle and InfoText, and some are spoken through the accessibility service.
 * The EditFlow passed in changes the age filter, the allowed institution types and whether a
 * proposed number is shown.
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
using SELRANEX.Net.Data.Models;
using SELRANEX.Net.DependencyServices;
using SELRANEX.Net.Helpers;
using SELRANEX.Net.Services;
using SELRANEX.Net.Services.Backend.ApiModel.KBD;
using SELRANEX.Net.Services.Data;
using SELRANEX.Net.View.Pages.Framework;
using SELRANEX.Net.View.ViewModels.Framework;
using Xamarin.Forms;
using Color =Xamarin.Forms.Color;

namespace SELRANEX.Net.View.ViewModels.Toeslagen.OpvangWijzigen.New
{
    public class NewStep1ViewModel : EditBaseViewModel
    {
        #region Fields

        /// <summary>
        /// The child this step edits; its birth date drives the age checks and its name appears in
        /// duplicate messages.
        /// </summary>
        private readonly KlantbeeldKindModel _lastKinderopvang;
        /// <summary>
        /// Receives the chosen institution when Step1NextCommand runs; the caller decides what the
        /// next step is.
        /// </summary>
        private readonly Action<KlantbeeldInstellingModel> _nextAction;
        /// <summary>
        /// Reference date for every date and age check and for filtering the institutions offered
        /// for picking.
        /// </summary>
        private readonly DateTime _ingangsDatum;
        private readonly IA11yService _a11yService;
        private string _lrk;
        /// <summary>
        /// Registration number proposed to the user in the ActieberichtOpvanglocatie flow;
        /// VoorstelOvernemenCommand copies it into Lrk.
        /// </summary>
        private string _voorstelIdKoi;
        /// <summary>
        /// Id used to find _huidigeOpvang among the child's institutions.
        /// </summary>
        private string _huidigIdKoi;
        private string _registratieNummerAfkorting;
        /// <summary>
        /// Set only in the ActieberichtOpvanglocatie flow, from the current institution's domestic
        /// or foreign status, so the proposal text can name the old number type even after the user
        /// switches the selector.
        /// </summary>
        private string _huidigeRegistratieNummerAfkorting;
        private KlantbeeldInstellingModel _huidigeOpvang;
        private EditFlow _flow;
        /// <summary>
        /// Registration numbers already entered earlier; null or empty means nothing counts as a
        /// duplicate.
        /// </summary>
        private List<string> _eerderOpgevoerdeLrks;
        /// <summary>
        /// Two-way selector: Option 1 is domestic and starts selected, Option 0 is foreign, as
        /// SetBuitenlandIndicator sets IsBuitenland to Option == 0. Exactly one item is kept
        /// selected.
        /// </summary>
        private List<SelectorItemViewModel> _buitenlandSelectorOptions = new List<SelectorItemViewModel>
        {
            new SelectorItemViewModel { Option = 1, Naam = Resources.Resources.LA072, Selected = true },
            new SelectorItemViewModel { Option = 0, Naam = Resources.Resources.LA073 }
        };
        /// <summary>
        /// Institutions offered for picking; filled once by FindAvailableLrks in the constructor.
        /// </summary>
        private List<KlantbeeldInstellingModel> _availableLrks = new List<KlantbeeldInstellingModel>();

        #endregion

        #region Constructors

        public NewStep1ViewModel(KlantbeeldKindModel lastKinderopvang, DateTime ingangsDatum, Action cancelAction,
            Action<KlantbeeldInstellingModel> nextAction, EditFlow editFlow, string voorstelIdKoi = null,
            string huidigIdKoi = null, bool isBuitenland = false, List<string> opgevoerdeLrksBasisschoolFlow = null) : base(lastKinderopvang, cancelAction, null)
        {
            // Every field FindAvailableLrks and the label helpers read must be set before they are
            // called below, so these assignments come first.
            _lastKinderopvang = lastKinderopvang;
            _nextAction = nextAction;
            _ingangsDatum = ingangsDatum;
            _a11yService = ServiceContainer.Resolve<IA11yService>();
            _voorstelIdKoi = voorstelIdKoi;
            _huidigIdKoi = huidigIdKoi;
            // May be null when huidigIdKoi matches none of the child's institutions; the
            // ActieberichtOpvanglocatie and GaatNaarBasisschool branches below dereference it, so
            // those flows need a matching id.
            _huidigeOpvang = _lastKinderopvang.Instellingen.Find(x => x.Id == _huidigIdKoi);
            _flow = editFlow;
            _eerderOpgevoerdeLrks = opgevoerdeLrksBasisschoolFlow;
            // In the ActieberichtOpvanglocatie flow the isBuitenland argument decides; in other
            // flows the current institution's flag decides, and without a current institution the
            // property keeps its default of false.
            IsBuitenland = _flow != EditFlow.ActieberichtOpvanglocatie ? _huidigeOpvang?.IsBuitenlandseInstelling ?? IsBuitenland : isBuitenland;
            var registratienummerTekst = BepaalRegistratienummerLabelTekst(IsBuitenland);
            var registratienummerAfkorting = BepaalRegistratienummerAfkortingTekst(IsBuitenland);
            IsBasisschoolFlow = _flow == EditFlow.GaatNaarBasisschool;
            Title = IsBasisschoolFlow ? Resources.Resources.LA141 : Resources.Resources.LA139;
            RegistratienummerTekst = registratienummerTekst;
            // Variant of the label with an extra lowercased suffix taken from a resource string.
            RegistratienummerTekstDagopvang = $"{registratienummerTekst} ({Resources.Resources.LA038.ToLower()})";
            _registratieNummerAfkorting = BepaalRegistratienummerAfkortingTekst(IsBuitenland);
            MeerInfoA11y = string.Format(Resources.Resources.AC016, _registratieNummerAfkorting);
            FindAvailableLrks();

            // Voorstel
            if (_flow == EditFlow.ActieberichtOpvanglocatie)
            {
                BuitenlandSelectorOptions.ForEach(x => x.Selected = false);
                // Syncs the selector with the isBuitenland argument: true selects Option 0
                // (foreign), false Option 1 (domestic).
                var selectedBuitenland = isBuitenland ? BuitenlandSelectorOptions.Find(x => x.Option == 0) : BuitenlandSelectorOptions.Find(x => x.Option == 1);
                selectedBuitenland.Selected = true;
                _huidigeRegistratieNummerAfkorting = BepaalRegistratienummerAfkortingTekst(_huidigeOpvang.IsBuitenlandseInstelling);
                
                // The proposal text names the current number with its own type abbreviation and
                // the proposed number with the abbreviation for the selected type;
                // SetBuitenlandIndicator rebuilds it with the same argument order.
                VoorstelText = string.Format(Resources.Resources.LA123, _huidigeRegistratieNummerAfkorting, huidigIdKoi, registratienummerAfkorting, voorstelIdKoi, registratienummerAfkorting);
                VoorstelTitel = string.Format(Resources.Resources.LA122, registratienummerAfkorting);
            }

            if (IsBasisschoolFlow)
            {
                HuidigeKoiId = _huidigeOpvang.Id;
                HuidigeKoiName = _huidigeOpvang.Naam;
                // Overwrites the label set earlier in the constructor with a suffixed variant for
                // this flow.
                RegistratienummerTekst = $"{registratienummerTekst} ({Resources.Resources.LA037.ToLower()})";
            }
        }

        #endregion

        #region Methods
        /// <summary>
        /// Builds the pick list from every child's institutions in the loaded customer view, not
        /// only this child's. The steps run in order: date filter, de-duplication, age filter,
        /// removal of institutions the child already has, then flow-specific removals.
        /// </summary>
        private void FindAvailableLrks()
        {
            var lrks = new List<KlantbeeldInstellingModel>();

            foreach (var kind in KlantbeeldService.Instance.Klantbeeld.Burger.Beschikking.Kinderen)
            {
                lrks.AddRange(kind.Instellingen);
            }

            // Keeps institutions active on the reference date: registration inclusive,
            // deregistration exclusive.
            lrks = lrks.FindAll(x => _ingangsDatum >= x.DatumInschrijving && _ingangsDatum < x.DatumUitschrijving);
            // The same institution can appear under several children; grouping by Id keeps only
            // the first occurrence.
            lrks = lrks.GroupBy(x => x.Id).Select(y => y.First()).ToList();

            // Afhankelijk van leeftijd kind
            var leeftijdKind = CalculateAge(_lastKinderopvang.Geboortedatum, _ingangsDatum);
            // Filters only when the age is outside the overlap range from the BSO minimum up to
            // the dagopvang maximum. Example: if both settings were 4, a child of 3 keeps
            // dagopvang and gastouderopvang, and a child of 5 keeps BSO and gastouderopvang. An
            // age inside the overlap keeps every type.
            if (leeftijdKind < GlobalAppSettings.Settings.ParametersVoorApp.MinimumLeeftijdKindBSO || leeftijdKind >= GlobalAppSettings.Settings.ParametersVoorApp.MaximumLeeftijdKindDagopvang)
            {
                if (leeftijdKind >= GlobalAppSettings.Settings.ParametersVoorApp.MinimumLeeftijdKindBSO)
                {
                    lrks = lrks.FindAll(x => x.KinderopvangType == KlantbeeldKinderopvangType.BuitenschoolseOpvang || x.InstellingSoort == KlantbeeldInstellingSoort.Gastouderopvang);
                }
                else if (leeftijdKind < GlobalAppSettings.Settings.ParametersVoorApp.MaximumLeeftijdKindDagopvang)
                {
                    lrks = lrks.FindAll(x => x.KinderopvangType == KlantbeeldKinderopvangType.Dagopvang || x.InstellingSoort == KlantbeeldInstellingSoort.Gastouderopvang);
                }
            }

            // Drops institutions the child already has on the reference date, so the list only
            // offers new ones.
            foreach (var instelling in ValidationService.GetInstellingen(_lastKinderopvang, _ingangsDatum))
            {
                lrks.RemoveAll(x => x.Id == instelling.Id);
            }

            // In this flow, numbers entered earlier and dagopvang that is not gastouderopvang are
            // removed too.
            if (_flow == EditFlow.NieuweOpvangInBasisschoolFlow)
            {
                if (_eerderOpgevoerdeLrks != null && _eerderOpgevoerdeLrks.Any())
                {
                    foreach (var lrk in _eerderOpgevoerdeLrks)
                    {
                        lrks.RemoveAll(x => x.Id == lrk);
                    }
                }

                lrks.RemoveAll(x => x.KinderopvangType == KlantbeeldKinderopvangType.Dagopvang && x.InstellingSoort != KlantbeeldInstellingSoort.Gastouderopvang);
            }

            AvailableLrks = lrks;
        }

        /// <summary>
        /// Wraps the current Koi in a new KlantbeeldInstellingModel for the next step. It is only
        /// reachable through Step1NextCommand, whose CanExecute needs Koi to be non-null.
        /// </summary>
        private void Step1Next()
        {
            _nextAction(new KlantbeeldInstellingModel(Koi));
        }

        /// <summary>
        /// Marks the chosen option as the only selected one, then derives IsBuitenland, the label,
        /// the abbreviation and the accessibility text from it. The three notifications at the end
        /// are raised whether or not the values changed.
        /// </summary>
        private void SetBuitenlandIndicator(SelectorItemViewModel e)
        {
            BuitenlandSelectorOptions.ForEach(x => x.Selected = false);
            e.Selected = true;
            IsBuitenland = e.Option == 0;
            RegistratienummerTekst = BepaalRegistratienummerLabelTekst(IsBuitenland);
            _registratieNummerAfkorting = BepaalRegistratienummerAfkortingTekst(IsBuitenland);
            MeerInfoA11y = string.Format(Resources.Resources.AC016, _registratieNummerAfkorting);

            if (_flow == EditFlow.ActieberichtOpvanglocatie)
            {
                VoorstelText = string.Format(Resources.Resources.LA123, _huidigeRegistratieNummerAfkorting, _huidigIdKoi, _registratieNummerAfkorting, _voorstelIdKoi, _registratieNummerAfkorting);
                VoorstelTitel = string.Format(Resources.Resources.LA122, _registratieNummerAfkorting);
            }
            
            OnPropertyChanged("RegistratienummerTekst");
            OnPropertyChanged("VoorstelText");
            OnPropertyChanged("VoorstelTitel");
            
        }

        /// <summary>
        /// Looks up the number while the long-running scope is held. A match is validated and shown
        /// only if every check passes; no match sets an error that depends on the selector.
        /// </summary>
        private async Task ZoekInstelling(string id)
        {
            // The scope returned by Start is disposed when the lookup and checks finish, including
            // when they throw.
            using (await LongRunningOperation.Start())
            {
                // The selector state decides whether the lookup is domestic or foreign, so
                // switching the selector must trigger a new search; LandSelectionChangedCommand
                // does this.
                Koi = await KlantbeeldService.Instance.GetInstelling(id, IsBuitenland);

                if (Koi != null)
                {
                    // Calls ValidateInput directly so its error texts appear right after the
                    // lookup, before any command asks for CanExecute.
                    if (ValidateInput(null))
                    {
                        SetOpvangInformatie();
                    }
                }
                else
                {
                    ErrorText = IsBuitenland ? Resources.Resources.FO002 : Resources.Resources.FO001;
                    _a11yService?.Speak(ErrorText);
                }
            }
        }

        /// <summary>
        /// Shows the name, address and type description of Koi, announces the name, then sends an
        /// "Unfocus" message after 1.2 seconds. It is async void, so callers continue right away
        /// and do not wait for the message.
        /// </summary>
        private async void SetOpvangInformatie()
        {
            // Domestic address is street and place on two lines; foreign addresses come from
            // GetBuitenlandAdres.
            var adres = IsBuitenland ? GetBuitenlandAdres(Koi) : Koi.Straat + "\n" + Koi.Plaats;
            var opvangBeschrijving = BepaalOpvangBeschrijving(Koi.Soort,
                Koi.KinderopvangType);

            InfoTitle = Koi.Naam;
            InfoText = adres + "\n" + opvangBeschrijving;

            _a11yService?.Speak(string.Format(Resources.Resources.AC006, Koi.Naam));
            
            await Task.Delay(1200);
            
            MessagingCenter.Send(this, "Unfocus");
        }

        /// <summary>
        /// Joins the address lines with newlines, skipping empty second and third lines, and ends
        /// with the country. Example: lines "A", "", "C" and country "X" give "A\nC\nX".
        /// </summary>
        private string GetBuitenlandAdres(KinderopvangInstelling koi)
        {
            var result = koi.AdresBuitenland1;
            if (!string.IsNullOrEmpty(koi.AdresBuitenland2))
            {
                result += "\n" + koi.AdresBuitenland2;
            }

            if (!string.IsNullOrEmpty(koi.AdresBuitenland3))
            {
                result += "\n" + koi.AdresBuitenland3;
            }

            return result + "\n" + koi.Land;
        }

        /// <summary>
        /// Used both as CanExecute of Step1NextCommand and after each lookup. It sets ErrorText as
        /// a side effect, so even a CanExecute query can change the message shown.
        /// </summary>
        private bool ValidateInput(object args)
        {
            // Short-circuit order matters: Koi is checked for null before the helpers read its
            // fields, and the first failing check sets the error text that stays.
            var isValide = Koi != null && IsElfProef(Lrk) && !RegistratienummerAlreadyUsed(Lrk) && KoiIsValid() && KoiDatesAreValid() && KoiMatchesLeeftijdKind();
            if (_flow == EditFlow.GaatNaarBasisschool && isValide)
            {
                // Unparseable type or kind strings fall back to Unknown, which fails the
                // flow-specific checks below.
                var opvangType = Enum.TryParse(Koi.KinderopvangType, out KlantbeeldKinderopvangType type) ? type : KlantbeeldKinderopvangType.Unknown;
                var instellingsoort = Enum.TryParse(Koi.Soort, out KlantbeeldInstellingSoort soort) ? soort : KlantbeeldInstellingSoort.Unknown;
                // GaatNaarBasisschool accepts only a kindercentrum that offers BSO; each failure
                // has its own message.
                if (instellingsoort != KlantbeeldInstellingSoort.Kindercentrum)
                {
                    ErrorText = String.Format(Resources.Resources.FO033, _registratieNummerAfkorting, _registratieNummerAfkorting);
                    return false;
                }
                else if (opvangType != KlantbeeldKinderopvangType.BuitenschoolseOpvang)
                {
                    ErrorText = String.Format(Resources.Resources.FO034, _registratieNummerAfkorting, _registratieNummerAfkorting);
                    return false;
                }
            }
            else if (_flow == EditFlow.NieuweOpvangInBasisschoolFlow && isValide)
            {
                var opvangType = Enum.TryParse(Koi.KinderopvangType, out KlantbeeldKinderopvangType type) ? type : KlantbeeldKinderopvangType.Unknown;
                var instellingsoort = Enum.TryParse(Koi.Soort, out KlantbeeldInstellingSoort soort) ? soort : KlantbeeldInstellingSoort.Unknown;
                // NieuweOpvangInBasisschoolFlow accepts gastouderopvang or BSO and rejects
                // anything that is neither.
                if (instellingsoort != KlantbeeldInstellingSoort.Gastouderopvang && opvangType != KlantbeeldKinderopvangType.BuitenschoolseOpvang)
                {
                    ErrorText = String.Format(Resources.Resources.FO034, _registratieNummerAfkorting, _registratieNummerAfkorting);
                    return false;
                }
            }

            return isValide;
        }

        /// <summary>
        /// An unparseable or empty date stays DateTime.MinValue. For registration that passes the
        /// first check; for deregistration MinValue means no end date.
        /// </summary>
        private bool KoiDatesAreValid()
        {
            DateTime.TryParse(Koi.DatumInschrijving, out DateTime datumInschrijving);
            DateTime.TryParse(Koi.DatumUitschrijving, out DateTime datumUitschrijving);

            // The reference date must not come before registration; the message shows the
            // reference date in the app's date format.
            if (this._ingangsDatum < datumInschrijving)
            {
                ErrorText = string.Format(Resources.Resources.FO012, _ingangsDatum.ToString(GlobalAppSettings.Settings.DateFormat));
                return false;
            }

            // The deregistration date is exclusive: on the day itself the institution already
            // counts as ended, matching the filter in FindAvailableLrks.
            if (datumUitschrijving != DateTime.MinValue && this._ingangsDatum >= datumUitschrijving)
            {
                ErrorText = string.Format(Resources.Resources.FO013, _ingangsDatum.ToString(GlobalAppSettings.Settings.DateFormat));
                return false;
            }

            return true;

        }

        /// <summary>
        /// Requires registration date, id, name and kind. A kind equal to one specific resource
        /// text is rejected as well.
        /// </summary>
        private bool KoiIsValid()
        {
            if (string.IsNullOrEmpty(Koi.DatumInschrijving) || string.IsNullOrEmpty(Koi.IdKoi) ||
                string.IsNullOrEmpty(Koi.Naam) || string.IsNullOrEmpty(Koi.Soort) || Koi.Soort == Resources.Resources.LA074)
            {
                ErrorText = Resources.Resources.FO011;
                return false;
            }

            var deelJaar = ValidationService.GetDeeljaren(_lastKinderopvang, _ingangsDatum);

            // An institution already in the child's partial years on the reference date is
            // rejected, yet SetOpvangInformatie still shows its details next to the error.
            if (deelJaar.Find(x => x != null && !string.IsNullOrEmpty(x.Id) && x.Id.Equals((Koi.IdKoi))) != null)
            {
                ErrorText = string.Format(Resources.Resources.FO042, _lastKinderopvang.VolledigeNaam, _ingangsDatum.ToString(GlobalAppSettings.Settings.DateFormat),  _registratieNummerAfkorting);
                SetOpvangInformatie();
                return false;
            }

            return true;
        }

        /// <summary>
        /// Gastouderopvang passes for any age. BSO needs at least the minimum BSO age, and
        /// dagopvang needs an age below the maximum dagopvang age.
        /// </summary>
        private bool KoiMatchesLeeftijdKind()
        {
            if (Enum.TryParse(Koi.Soort, out KlantbeeldInstellingSoort soort) && soort == KlantbeeldInstellingSoort.Gastouderopvang)
            {
                return true;
            }

            var opvangType = Enum.TryParse(Koi.KinderopvangType, out KlantbeeldKinderopvangType type) ? type : KlantbeeldKinderopvangType.Unknown;
            var kindLeeftijd = CalculateAge(_lastKinderopvang.Geboortedatum, _ingangsDatum);

            // The abbreviation follows the found institution's own Buitenland flag, not the
            // selector.
            var registratienummerAfkortingHuidig = BepaalRegistratienummerAfkortingTekst(Koi.Buitenland);
            if (opvangType == KlantbeeldKinderopvangType.BuitenschoolseOpvang && kindLeeftijd < GlobalAppSettings.Settings.ParametersVoorApp.MinimumLeeftijdKindBSO)
            {
                ErrorText = string.Format(Resources.Resources.FO015, registratienummerAfkortingHuidig);
                return false;
            }
            if (opvangType == KlantbeeldKinderopvangType.Dagopvang && kindLeeftijd >= GlobalAppSettings.Settings.ParametersVoorApp.MaximumLeeftijdKindDagopvang)
            {
                ErrorText = string.Format(Resources.Resources.FO016, registratienummerAfkortingHuidig);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns true, announces and shows a message when the number is in the earlier-entered
        /// list; returns false for a null or empty list.
        /// </summary>
        private bool RegistratienummerAlreadyUsed(string registratienummer)
        {
            if (_eerderOpgevoerdeLrks == null || !_eerderOpgevoerdeLrks.Any())
            {
                return false;
            }

            var foundDouble = _eerderOpgevoerdeLrks.Contains(registratienummer);

            if (foundDouble)
            {
                var message = string.Format(Resources.Resources.FO046, _lastKinderopvang.VolledigeNaam, _ingangsDatum.ToString(GlobalAppSettings.Settings.DateFormat), _registratieNummerAfkorting);
                _a11yService?.Speak(message);
                ErrorText = message;
            }

            return foundDouble;
        }

        /// <summary>
        /// Checks a nine-digit number with weights 9 down to 2 on the first eight digits; the sum
        /// modulo 11 must equal the ninth digit. Example: 123456782 gives
        /// 9+16+21+24+25+24+21+16=156, 156 % 11 = 2, which matches the last digit. A remainder of
        /// 10 can never match, so such numbers fail.
        /// </summary>
        private bool IsElfProef(string registratienummer)
        {
            // Null or any length other than nine clears the previous result and removes the error
            // border, so partial input is not marked wrong.
            if (registratienummer?.Length != 9)
            {
                ResetValues();
                IsNotElfProof = false;
                return false;
            }

            // Nine digits always fit in an int, and the character check rejects signs that
            // TryParse would accept.
            bool valid = Int32.TryParse(registratienummer, out int registratieGetal) && registratienummer.All(c => c >= '0' && c <= '9');

            // All zeros would pass the weighted sum (0 % 11 = 0), so it is rejected separately.
            if (!string.IsNullOrEmpty(registratienummer) && (registratienummer.Equals("000000000") || !valid))
            {
                IsNotElfProof = true;
                _a11yService?.Speak(Resources.Resources.FO003);
                ErrorText = Resources.Resources.FO003;
                return false;
            }

            var weging = 9;
            var optelsom = 0;
            for (var i = 0; i < 8; i++)
            {
                optelsom += int.Parse(registratienummer[i].ToString()) * weging;
                weging--;
            }

            var controleCijfer = int.Parse(registratienummer[8].ToString());
            if (optelsom % 11 != controleCijfer)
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
        /// Clears the lookup result and error and hides the info block through ShowInfoText;
        /// InfoText itself is left as it is.
        /// </summary>
        private void ResetValues()
        {
            Koi = null;
            ErrorText = string.Empty;
            InfoTitle = string.Empty;
        }

        #endregion


        #region Properties

        public List<SelectorItemViewModel> BuitenlandSelectorOptions
        {
            get => _buitenlandSelectorOptions;
            set
            {
                // Reference comparison: only a different list instance raises a notification.
                if (Equals(_buitenlandSelectorOptions, value))
                {
                    return;
                }

                _buitenlandSelectorOptions = value;
                OnPropertyChanged();
            }
        }

        public List<KlantbeeldInstellingModel> AvailableLrks
        {
            get => _availableLrks;
            set
            {
                if (Equals(_availableLrks, value))
                {
                    return;
                }

                _availableLrks = value;
                OnPropertyChanged();
            }
        }

        public string Lrk
        {
            get => _lrk;
            set
            {
                if (string.Equals(_lrk, value, StringComparison.Ordinal))
                {
                    return;
                }

                // Input that is not an optional minus followed by digits loses only its last
                // character, which handles one non-digit typed at the end: "12a" becomes "12".
                // Both branches notify Step1NextCommand so the bound button picks up a new command
                // and checks CanExecute again.
                if (!string.IsNullOrEmpty(value))
                {
                    var lrk = Regex.Match(value, @"^-?\d*$").Success ? value : value.Remove(value.Length - 1);
                    _lrk = lrk;
                    OnPropertyChanged("Step1NextCommand");
                    OnPropertyChanged(nameof(Lrk));
                }
                else
                {
                    _lrk = value;
                    OnPropertyChanged("Step1NextCommand");
                    OnPropertyChanged(nameof(Lrk));
                }
            }
        }

        private string _title;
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

        private string _registratienummerTekst;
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

        private string _registratienummerTekstDagopvang;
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

        private string _meerInfoA11y;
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

        private bool isBasisschoolFlow;
        public bool IsBasisschoolFlow
        {
            get => isBasisschoolFlow;
            set
            {
                if (isBasisschoolFlow == value)
                    return;

                isBasisschoolFlow = value;
                OnPropertyChanged(nameof(IsBasisschoolFlow));
            }
        }

        private KinderopvangInstelling _koi;
        /// <summary>
        /// Set by lookups and cleared by ResetValues; each change notifies Step1NextCommand because
        /// ValidateInput depends on it.
        /// </summary>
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

        private string _huidigeKoiName;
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

        private string _huidigeKoiId;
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

        private bool isBuitenland;
        public bool IsBuitenland
        {
            get => isBuitenland;
            set
            {
                if (isBuitenland == value)
                    return;

                isBuitenland = value;
                OnPropertyChanged(nameof(IsBuitenland));
            }
        }

        private string _infoText;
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

        private string _infoTitle;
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
                // ShowInfoText depends on InfoTitle, so its notification goes with every title
                // change.
                OnPropertyChanged("ShowInfoText");
                OnPropertyChanged();
            }
        }

        public bool ShowInfoText => !string.IsNullOrEmpty(InfoTitle);

        private string _errorText;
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
                // ShowErrorText depends on ErrorText and is notified along with it.
                OnPropertyChanged("ShowErrorText");
                OnPropertyChanged();
            }
        }

        public bool ShowErrorText => !string.IsNullOrEmpty(ErrorText);

        private bool isNotElfProof;

        public bool IsNotElfProof
        {
            get => isNotElfProof;
            set
            {
                if (isNotElfProof == value)
                    return;

                isNotElfProof = value;
                // EntryBorderColor is computed from this flag, so its notification goes with every
                // change of the flag.
                OnPropertyChanged("EntryBorderColor");
                OnPropertyChanged(nameof(IsNotElfProof));
            }
        }

        /// <summary>
        /// The proposal block shows only in the ActieberichtOpvanglocatie flow, the only flow that
        /// fills VoorstelText and VoorstelTitel.
        /// </summary>
        public bool VoorstelVisible => _flow == EditFlow.ActieberichtOpvanglocatie;

        private string _voorstelText;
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

        private string _voorstelTitel;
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
        /// Picks the border color from application-wide resources: the inactive color while the
        /// number is not marked invalid, the error color otherwise.
        /// </summary>
        public Color EntryBorderColor
        {
            get
            {
                if (!IsNotElfProof)
                {
                    return (Color) Xamarin.Forms.Application.Current.Resources["InactiveColor"];
                }

                return (Color) Xamarin.Forms.Application.Current.Resources["ErrorBorderColor"];
            }
        }

        #endregion


        #region Commands        

        /// <summary>
        /// A new Command is built on each read, so raising "Step1NextCommand" makes bindings fetch
        /// a fresh instance whose CanExecute runs ValidateInput again.
        /// </summary>
        public ICommand Step1NextCommand =>
            new Command(
                obj =>
                {
                    Step1Next();
                }, ValidateInput);

        /// <summary>
        /// Switching between domestic and foreign changes which lookup applies, so the old result
        /// is cleared and a valid, unused number is searched again under the new setting.
        /// </summary>
        public ICommand LandSelectionChangedCommand =>
            new Command<SelectorItemViewModel>(async e =>
            {
                //If user selects the same option as the one already chosen 
                if (e.Naam.Equals(BuitenlandSelectorOptions.Find(x => x.Selected).Naam))
                {
                    return;
                }

                SetBuitenlandIndicator(e);
                ResetValues();
                // Records whether the domestic option (Option 1) was chosen.
                Analytics.TrackEvent("RadioButtons", "OpvangBinnenland?", StringHelper.ConvertToJaNee(e.Option == 1));

                if (IsElfProef(Lrk) && !RegistratienummerAlreadyUsed(Lrk))
                {
                    await ZoekInstelling(Lrk);
                }
            });

        public ICommand LrkChosenCommand =>
            new Command(
                async obj =>
                {
                    ResetValues();
                    // The parameter must be a KlantbeeldInstellingModel from the pick list; the
                    // cast throws on any other type.
                    var koi = (KlantbeeldInstellingModel) obj;
                    var selectedBuitenland = koi.IsBuitenlandseInstelling ? BuitenlandSelectorOptions.Find(x => x.Option == 0) : BuitenlandSelectorOptions.Find(x => x.Option == 1);
                    // Aligns the selector with the picked institution before any lookup, so the
                    // lookup uses the matching domestic or foreign mode.
                    SetBuitenlandIndicator(selectedBuitenland);
                    // Assigning a value equal to the current Lrk raises no notification, so in
                    // that case the lookup is started here directly.
                    if (!string.IsNullOrEmpty(Lrk) && Lrk.Equals(koi.Id))
                    {
                        await ZoekInstelling(Lrk);
                    }
                    Lrk = koi.Id;
                });

        /// <summary>
        /// Runs on each text change and only searches once the new text has nine digits that pass
        /// the check; ResetValues clears the old result first so a stale match is never shown.
        /// </summary>
        public ICommand AutomaticSearchCommand =>
            new Command(
                async obj =>
                {
                    ResetValues();
                    if (obj is TextChangedEventArgs e)
                    {
                        // The check-digit test uses the new text, while the duplicate test reads
                        // the Lrk property.
                        if (IsElfProef(e.NewTextValue) && !RegistratienummerAlreadyUsed(Lrk))
                        {
                            await ZoekInstelling(e.NewTextValue);
                        }
                    }
                });

        public ICommand ManualSearchCommand =>
            new Command(
                async obj =>
                {
                    ResetValues();
                    if (IsBuitenland)
                    {
                        // Foreign numbers may be typed shorter and are padded with leading zeros:
                        // "1234567" becomes "001234567". A null Lrk stays null.
                        Lrk = Lrk?.PadLeft(9, '0');
                    }
                    if (IsElfProef(Lrk) && !RegistratienummerAlreadyUsed(Lrk))
                    {
                        await ZoekInstelling(Lrk);
                    }
                    else
                    {
                        // A manual search with an invalid or duplicate number always gets the
                        // error border, even for input of the wrong length, which IsElfProef
                        // leaves unmarked.
                        IsNotElfProof = true;

                        // The invalid-number message is spoken after a one-second pause, in both
                        // failure cases including duplicates.
                        await Task.Delay(1000);
                        _a11yService?.Speak(Resources.Resources.FO003);
                    }
                });

        public ICommand HelpCommand => new Xamarin.Forms.Command(
            async obj =>
            {
                // The help page and analytics event follow the selector: the RBK help page for
                // foreign, the LRK help page for domestic.
                if (IsBuitenland)
                {
                    Analytics.TrackEvent("HelpInfo", "RegistratienummerRBK");
                    await Navigation.PushModalAsync(
                        new NavigationPage(
                            new Pages.HelpPages.RegistratienummerRbkHelpPage()
                            {
                                BindingContext = new HelpViewModel("Registratienummer RBK", null)
                            }));
                }
                else
                {
                    Analytics.TrackEvent("HelpInfo", "RegistratienummerLRK");
                    await Navigation.PushModalAsync(
                        new NavigationPage(
                            new Pages.HelpPages.RegistratienummerLrkHelpPage()
                            {
                                BindingContext = new HelpViewModel("Registratienummer LRK", null)
                            }));
                }
            });

        /// <summary>
        /// Copies the proposed number into the entry. The extra notification makes the view read
        /// Lrk again even when the setter saw an equal value and raised nothing.
        /// </summary>
        public ICommand VoorstelOvernemenCommand => new Command(() =>
        {
            Lrk = _voorstelIdKoi;
            OnPropertyChanged("Lrk");
        });

        #endregion
    }
}
