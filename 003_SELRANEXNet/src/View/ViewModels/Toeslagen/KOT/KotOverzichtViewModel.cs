/*
 * Builds the childcare-allowance overview page for one reference date: it loads the client's
 * allowance data, optionally merges in the care the childcare providers reported, and exposes
 * commands that open detail, edit and popup pages. Loading runs GetKlantbeeld, which refreshes
 * KotKlantbeeldService, then calls GetAfgenomenOpvang (which sets IsMpoPilotEnabled), then calls
 * FillData. FillData maps children and institutions into view models, marks differences against
 * the reported care, builds the target-group texts and logs statistics. The mapping reads
 * IsMpoPilotEnabled, so the pilot check must run before FillData. The commands look up the raw
 * child models that FillData stores in _klantbeeldKinderen, matching them by BSN.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using BraroNix.Analytics;
using SELRANEX.Net.Configuration;
using SELRANEX.Net.Data;
using SELRANEX.Net.Data.Entities;
using SELRANEX.Net.Data.Enums;
using SELRANEX.Net.Data.Models.Toeslagen;
using SELRANEX.Net.Helpers;
using SELRANEX.Net.Resources;
using SELRANEX.Net.Services;
using SELRANEX.Net.Services.Data;
using SELRANEX.Net.Services.Klantbeeld;
using SELRANEX.Net.Services.Security;
using SELRANEX.Net.View.Pages.Framework;
using SELRANEX.Net.View.Pages.Toeslagen;
using SELRANEX.Net.View.Pages.Toeslagen.OpvangWijzigen;
using SELRANEX.Net.View.ViewModels.DoelgroepStatus;
using SELRANEX.Net.View.ViewModels.Framework;
using SELRANEX.Net.View.ViewModels.FotoUpload;
using SELRANEX.Net.View.ViewModels.Inkomen;
using SELRANEX.Net.View.ViewModels.Toeslagen.KOT.OpvangWijzigen;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace SELRANEX.Net.View.ViewModels.Toeslagen.KOT
{
    public class KotOverzichtViewModel : BaseToeslagenOverzichtViewModel
    {
        /// <summary>
        /// The year in the title comes from the globally chosen year, not from the year of
        /// peildatum, so the two can differ.
        /// </summary>
        public KotOverzichtViewModel(DateTime peildatum)
        {
            _peilDatum = peildatum;
            Toeslagjaar = GlobalAppSettings.Settings.ChosenYear;
            PageTitle = $"Kinderopvangtoeslag {Toeslagjaar}";
        }

        public string MaandoverzichtLabel => string.Format(Resources.Resources.LA076, Toeslagjaar);

        /// <summary>
        /// Reference date for the whole page: it is passed when fetching the klantbeeld, used to
        /// pick current institutions and deeljaren, used for the different-year message and the
        /// target-group gate, and compared with FixedMpoYear for the pilot check.
        /// </summary>
        private DateTime _peilDatum;

        /// <summary>
        /// Raw child models, rebuilt on every FillData in the same youngest-first order as
        /// Kinderen; commands and InsertKinderenAfgenomenOpvangData find entries here by BSN.
        /// </summary>
        private List<KotKlantbeeldKindModel> _klantbeeldKinderen;
        /// <summary>
        /// Guards LogStatistics so the counts are sent once per view model instance, even though
        /// each refresh calls FillData again.
        /// </summary>
        private bool analyticsDone;

        private List<KotKlantbeeldPersoonModel> _personen;

        /// <summary>
        /// The list setters compare with Equals, which for List is reference equality, so a change
        /// is signalled only when a new list instance is assigned; adding to the existing list
        /// raises nothing.
        /// </summary>
        public List<KotKlantbeeldPersoonModel> Personen
        {
            get => _personen;
            set
            {
                if (Equals(_personen, value))
                {
                    return;
                }

                _personen = value;
                OnPropertyChanged();
            }
        }

        private List<KotKindViewModel> _kinderen;

        public List<KotKindViewModel> Kinderen
        {
            get => _kinderen;
            set
            {
                if (Equals(_kinderen, value))
                {
                    return;
                }

                _kinderen = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Reset to false at the start of every FillData and set to true by MapDoelgroepers when at
        /// least one person has a target group.
        /// </summary>
        private bool _showDoelgroepInfo;

        public bool ShowDoelgroepInfo
        {
            get { return _showDoelgroepInfo; }
            set
            {
                if (_showDoelgroepInfo == value)
                    return;
                _showDoelgroepInfo = value;
                OnPropertyChanged();
            }
        }

        private List<KotKlantbeeldPersoonModel> _doelgroepers;

        public List<KotKlantbeeldPersoonModel> Doelgroepers
        {
            get { return _doelgroepers; }
            set
            {
                if (Equals(_doelgroepers, value))
                    return;
                _doelgroepers = value;
                OnPropertyChanged();
            }
        }

        private List<string> _doelgroeperTeksten;

        public List<string> DoelgroeperTeksten
        {
            get { return _doelgroeperTeksten; }
            set
            {
                if (Equals(_doelgroeperTeksten, value))
                    return;
                _doelgroeperTeksten = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Set by GetAfgenomenOpvang before FillData runs. The mapping methods read it to choose
        /// institutions, deeljaren and the no-allowance text, so a stale value changes what is
        /// shown.
        /// </summary>
        private bool _isMpoPilotEnabled;

        public bool IsMpoPilotEnabled
        {
            get { return _isMpoPilotEnabled; }
            set
            {
                if (_isMpoPilotEnabled == value)
                    return;
                _isMpoPilotEnabled = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// A new Command is built on each get. List.Find returns null when no stored child has the
        /// tapped child's BSN, and that null goes into the view model as is.
        /// </summary>
        public ICommand WijzigOpvang => new Command<KotKindViewModel>(kind =>
        {
            KotKlantbeeldKindModel selectedKind = _klantbeeldKinderen.Find(x => x.BSN.Equals(kind.BSN));
            SelectStartDatePage page =
                new SelectStartDatePage
                {
                    BindingContext = new SelectStartDateViewModel(selectedKind, null)
                };
            Navigation.PushAsync(page);
        });

        /// <summary>
        /// Opens the year schedule for the raw model of the tapped child, which is found by BSN the
        /// same way as in WijzigOpvang.
        /// </summary>
        public ICommand JaaroverzichtCommand => new Command<KotKindViewModel>(kind =>
        {
            var selectedKind = _klantbeeldKinderen.Find(x => x.BSN.Equals(kind.BSN));
            var viewModel = new ToeslagenSchemaViewModel(selectedKind);
            Navigation.PushAsync(new ToeslagenSchemaPage(viewModel));
        });

        /// <summary>
        /// Reads the month amounts straight from the service's current klantbeeld rather than from
        /// state held in this view model.
        /// </summary>
        public ICommand MaandoverzichtCommand => new Command(() =>
        {
            var viewModel = new MaandOverviewSchemaViewModel(KotKlantbeeldService.Instance.KotKlantbeeld.Burger.Beschikking.Maandbedragen, Resources.Resources.LA368);
            Navigation.PushAsync(new ToeslagenSchemaPage(viewModel));
        });

        public ICommand AfgenomenOpvangCommand => new Command<AfgenomenUrenKooPeriodeInfo>( async (AfgenomenUrenKooPeriodeInfo afgenomenUrenKooPeriodeInfo) =>
        {
            await Navigation.PushAsync(new OpvangJaaroverzichtPage(new OpvangJaaroverzichtViewModel(afgenomenUrenKooPeriodeInfo)));
        });

        public ICommand RefreshCommand => new Command(async () =>
        {
            await GetKlantbeeld();
        });

        /// <summary>
        /// The controller builds the photo page for this child and the childcare allowance, and the
        /// page it returns is pushed.
        /// </summary>
        public ICommand FotoCommand => new Command<KotKindViewModel>(async (kind) =>
        {
            FotoUploadController fotoUploadController = new FotoUploadController();
            Page page = await fotoUploadController.Start(kind, Data.Enums.Toeslag.Kinderopvangtoeslag);
            await Navigation.PushAsync(page);
        });

        /// <summary>
        /// Popup text is the address block, a blank line, a label plus the institution Id, a
        /// newline and the care description. LA034 is the label when Land is not null, LA033 when
        /// it is. The close command pops every open popup, not just this one.
        /// </summary>
        public ICommand InfoCommand => new Command<InstellingViewModel>(async (instelling) =>
        {
            string opvangBeschrijving = BepaalOpvangBeschrijving(instelling.InstellingSoort.ToString(), instelling.OpvangType.ToString());
            string adresBeschrijving = BepaalAdresBeschrijving(instelling);
            string openTablet = instelling.Land != null ? Resources.Resources.LA034 : Resources.Resources.LA033;
            string informationContent = adresBeschrijving + "\n\n" + openTablet + " " + instelling.Id + "\n" + opvangBeschrijving;
            GenericPopupViewModel viewModel = new GenericPopupViewModel
            {
                Title = instelling.Naam,
                Image = null,
                Text = informationContent,
                CloseCommand = new Command(async () => await PopupNavigation.Instance.PopAllAsync()),
                CloseButtonText = Resources.Resources.KN010
            };
            Analytics.TrackPage(AnalyticsCategories.DetailsKinderopvang);
            await PopupNavigation.Instance.PushAsync(new GenericPopupPage(viewModel));
        });

        /// <summary>
        /// With exactly one target-group person, that person is passed in preselected together with
        /// EditFlow.DoelgroepStoppen; with any other count the controller starts without a
        /// selection. Doelgroepers is only filled for current or later years.
        /// </summary>
        public ICommand DoelgroepStoppenCommand => new Command(async (p) =>
        {
            DoelgroepStoppenController doelgroepStoppenController = new DoelgroepStoppenController();
            if(Doelgroepers.Count == 1)
            {
                await Navigation.PushAsync(doelgroepStoppenController.Start(new DoelgroeperSelector{
                    BSN = Doelgroepers.First().BSN,
                    Naam = Doelgroepers.First().VolledigeNaam,
                    DoelgroepType = Doelgroepers.First().DoelgroepType,
                    DagtaakTypes = Doelgroepers.First().DagtaakTypes
                }, EditFlow.DoelgroepStoppen));
            }
            else
            {
                await Navigation.PushAsync(doelgroepStoppenController.Start());
            }
        });

        /// <summary>
        /// Starts the income change from this specific allowance overview and passes the page's
        /// reference date.
        /// </summary>
        public ICommand WijzigInkomen => new Command(async (p) =>
        {
            InkomenWijzigenController inkomenWijzigenController = new InkomenWijzigenController();
            await inkomenWijzigenController.StartFromSpecificToeslagOverzicht(Data.Enums.Toeslag.Kinderopvangtoeslag, _peilDatum);
        });

        /// <summary>
        /// Only reloads once a first load has finished; before that it just sets IsBusy, which
        /// GetKlantbeeld clears at its end together with setting HasLoadedForFirstTime.
        /// </summary>
        public override async void OnAppearing()
        {
            base.OnAppearing();

            if (HasLoadedForFirstTime)
            {
                await GetKlantbeeld();
            }
            else
            {
                IsBusy = true;
            }
        }

        /// <summary>
        /// When GeenKotDitJaar is true, only ShowDoelgroepInfo is reset; Personen, Kinderen and the
        /// other values keep what an earlier call set.
        /// </summary>
        public async Task FillData(KotKlantbeeldModel klantbeeld, AfgenomenOpvangGegevensModel opvangGegevens)
        {
            ShowDoelgroepInfo = false;

            if (!klantbeeld.GeenKotDitJaar)
            {
                HasOpenstaandeMeldingen = klantbeeld.Burger.MeldingenInBehandeling;
                Totaalbedrag = klantbeeld.Burger.Beschikking.JaarbedragToeslag;
                // The message shows whenever the reference year differs from the current year,
                // whether earlier or later.
                ShowDifferentYearMessage = _peilDatum.Year != DateTimeService.Instance.Now.Year;
                DifferentYearMessage = string.Format(Resources.Resources.LA108, _peilDatum.ToAppDateFormat());

                // This must be rebuilt before InsertKinderenAfgenomenOpvangData runs, because that
                // method looks up deeljaren here by BSN.
                _klantbeeldKinderen = new List<KotKlantbeeldKindModel>();

                var kinderen = new List<KotKindViewModel>();
                int index = 0;
                // Children are ordered by birth date, newest first, and numbered from 0. Example:
                // children born in consecutive years get Index 0 for the younger and 1 for the
                // older.
                foreach (var kind in klantbeeld.Burger.Beschikking.Kinderen.OrderByDescending(x => x.Geboortedatum))
                {
                    _klantbeeldKinderen.Add(kind);
                    var kindViewModel = MapKinderenToViewModel(kind);
                    kindViewModel.Index = index;
                    kinderen.Add(kindViewModel);
                    index++;
                }

                // Runs before Kinderen is assigned, so the flags and extra institutions it adds to
                // the view models are in place when the list change is signalled.
                await InsertKinderenAfgenomenOpvangData(kinderen, opvangGegevens);

                var personen = new List<KotKlantbeeldPersoonModel> { klantbeeld.Burger };
                if (klantbeeld.Burger.ToeslagPartner != null)
                {
                    personen.Add(klantbeeld.Burger.ToeslagPartner);
                }

                Personen = personen;
                Kinderen = kinderen;
                // Target groups are only mapped for the current or a later year; for earlier years
                // Doelgroepers keeps its previous value and ShowDoelgroepInfo stays false.
                if (_peilDatum.Year >= DateTimeService.Instance.Now.Year)
                {
                    MapDoelgroepers(klantbeeld);
                }

                LogStatistics(kinderen, personen);
            }
        }

        /// <summary>
        /// Compares the klantbeeld with the reported care in two passes and sets flags on the child
        /// and institution view models in place. A null argument is replaced by an empty model, so
        /// the first pass still runs. Any exception, including First finding no match, is caught at
        /// the end, and children not yet processed keep their defaults.
        /// </summary>
        private async Task InsertKinderenAfgenomenOpvangData(List<KotKindViewModel> kinderen, AfgenomenOpvangGegevensModel afgenomenOpvang)
        {
            if (afgenomenOpvang == null)
            {
                afgenomenOpvang = new AfgenomenOpvangGegevensModel { Kinderen = new List<Kind>() };
            }

            try
            {
                // The year comes from the chosen-year setting, not from _peilDatum.
                int year = GlobalAppSettings.Settings.ChosenYear;
                //1. Check for all kinderen if the opvang is still present in KindBeeld
                foreach (var kind in kinderen)
                {
                    //Search for child in afgenomenOpvangGegevens
                    var afgenomenOpvangForKind = afgenomenOpvang.Kinderen.FirstOrDefault(x => x.Bsn == kind.BSN);

                    // Pass 1: a current institution with no report for this child is flagged when
                    // its klantbeeld deeljaren give positive hours in any month up to
                    // LaatstOntvangenMaandnummer. Example: with month number 3 and 40 hours in
                    // February it is flagged; with hours only from April on it is not.
                    foreach (var koo in kind.ActueleInstellingen)
                    {
                        //Check if the KOO is still present in the afgenomenOpvangGegevens
                        if (afgenomenOpvangForKind == null || afgenomenOpvangForKind.Instellingen == null ||
                            afgenomenOpvangForKind.Instellingen.All(x => x.IdKoi != koo.Id))
                        {
                            //Check if the KOO is still present in the Klantbeeld
                            if (DeeljaarCalculator.GetEffectiveHoursInMonthsFromDeeljaren(_klantbeeldKinderen.First(x => x.BSN == kind.BSN).Instellingen.First(x => x.Id == koo.Id).Deeljaren, year).Any(monthHourPair => monthHourPair.Key.ToMonthNumber() <= afgenomenOpvang.LaatstOntvangenMaandnummer && monthHourPair.Value > 0))
                            {
                                //Still data in these months, but this opvang is not present in the afgenomenOpvang, so notify this to the user
                                koo.HasDifferencesKooAfgenomenOpvangAndKlantBeeld = true;
                            }
                        }
                    }
                }

                //2. Check for these kinderen if the afgenomen opvang differs from the opgegeven opvang
                foreach (var afgenomenOpvangForKind in afgenomenOpvang.Kinderen)
                {
                    // Pass 2 goes over the reported children; a child not found by BSN is logged
                    // and skipped.
                    var kind = kinderen.FirstOrDefault(x => x.BSN == afgenomenOpvangForKind.Bsn);

                    if (kind == null)
                    {
                        //Error situation!!! For some reason we received afgenomenOpvang for kind not present in klantbeeld
                        var ex = new Exception("Could not find child BSN from afgenomenOpvang in klantbeeld");
                        Analytics.TrackHandledException(ex,
                            new Dictionary<string, string>
                            {
                                {"Method", "FillAfgenomenOpvangData"}, {"ExceptionMessage", ex.Message ?? ""}
                            });
                    }
                    else if (afgenomenOpvangForKind.Instellingen != null)
                    {
                        // Each reported institution marks the child as having current childcare,
                        // even when the klantbeeld gave none for the reference date.
                        foreach (var kooInstelling in afgenomenOpvangForKind.Instellingen)
                        {
                            kind.HeeftActueleKot = true;
                            kind.GeenActueleKot = false;

                            // Stays null for institutions unknown in the klantbeeld and is passed
                            // as null to KooDifferenceYearTable.
                            Dictionary<Month, double> klantbeeldEffectiveHours = null;
                            
                            //Fill the boolean HasDifferencesKooAfgenomenOpvangAndKlantBeeld (defaults to false)
                            var instelling = kind.ActueleInstellingen.FirstOrDefault(x => x.Id == kooInstelling.IdKoi);

                            // A reported institution missing from the child's current list is
                            // logged and added as a new entry. Its name is LA302 when the search
                            // finds nothing, otherwise LA295 formatted with the found name. Its
                            // care type comes from the first year-overview entry, falling back to
                            // Kdv.
                            if (instelling == null)
                            {
                                //Create a new InstellingViewModel
                                //Error situation!!! For some reason we received afgenomenOpvang for koInstelling not present in klantbeeld
                                var ex = new Exception("Could not find Instelling from afgenomenOpvang in klantbeeld");
                                Analytics.TrackHandledException(ex,
                                    new Dictionary<string, string>
                                    {
                                        {"Method", "FillAfgenomenOpvangData"}, {"ExceptionMessage", ex.Message ?? ""}
                                    });

                                //Get the related instelling from zoekinstelling
                                var instellingInZoekInstelling = await ZoekInstellingHelper.ZoekInstelling(kooInstelling.IdKoi);
                                string instellingNaam = instellingInZoekInstelling == null
                                    ? Resources.Resources.LA302
                                    : string.Format(Resources.Resources.LA295, instellingInZoekInstelling.Naam);
                                instelling = new InstellingViewModel
                                {
                                    Id = kooInstelling.IdKoi,
                                    Naam = instellingNaam,
                                    IsUnknownInKlantBeeld = true,
                                    OpvangType = kooInstelling.Jaaroverzicht?.FirstOrDefault()?.KinderopvangSoort ?? KinderopvangType.Kdv
                                };

                                kind.ActueleInstellingen.Add(instelling);
                                instelling.HasDifferencesKooAfgenomenOpvangAndKlantBeeld = false;
                            }
                            else
                            {
                                // Effective hours per month for the chosen year, taken from the
                                // deeljaren of the matching klantbeeld institution.
                                klantbeeldEffectiveHours = DeeljaarCalculator.GetEffectiveHoursInMonthsFromDeeljaren(_klantbeeldKinderen.First(x => x.BSN == kind.BSN).Instellingen.First(x => x.Id == kooInstelling.IdKoi).Deeljaren, year);
                            }

                            //Calculate yearDifferenceTable
                            KooDifferenceYearTable kooDifferenceYearTable =
                                new KooDifferenceYearTable(
                                    kooInstelling, klantbeeldEffectiveHours,
                                    afgenomenOpvang.LaatstOntvangenMaandnummer, kind.BSN);

                            //Check if there is a difference between KOT and KooAfgenomenOpvang
                            instelling.HasDifferencesKooAfgenomenOpvangAndKlantBeeld =
                                kooDifferenceYearTable.HasDifferenceInOneOfTheMonths ||
                                kooDifferenceYearTable.HasMissingKooHoursInOneOfTheMonths ||
                                kooDifferenceYearTable.HasOutOfBoundsKooHoursInOneOfTheMonths;
                            
                            //Fill HasNewKooAfgenomenOpvang
                            int laatsteOntvangenOpvangInMaandNummer = afgenomenOpvang.LaatstOntvangenMaandnummer;
                            // The institution is marked as new when the service reports that the
                            // data for this child, institution, year and last received month has
                            // not been read.
                            bool hasAfgenomenOpvangBeenRead =
                                AfgenomenOpvangService.Instance.HasAfgenomenOpvangBeenRead(
                                    kind.BSN, kooInstelling.IdKoi, year, laatsteOntvangenOpvangInMaandNummer);
                            instelling.HasNewKooAfgenomenOpvang = !hasAfgenomenOpvangBeenRead;

                            // Sends one event per reported institution, recording whether a
                            // difference was found.
                            Analytics.TrackEvent("Overzicht", $"Verschil: {StringHelper.ConvertToJaNee(instelling.HasDifferencesKooAfgenomenOpvangAndKlantBeeld)}");

                            klantbeeldEffectiveHours = null;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Only logged; flags already set on earlier children and institutions are kept.
                Analytics.TrackHandledException(ex,
                    new Dictionary<string, string>
                    {
                        {"Method", "FillAfgenomenOpvangData"}, {"ExceptionMessage", ex.Message ?? ""}, {"StackTrace", ex.StackTrace ?? ""}, {"InnerException", $"{ex.InnerException}"}, {"InnerException StackTrace", ex.InnerException?.StackTrace ?? ""}
                    });
            }
        }

        private string BepaalAdresBeschrijving(InstellingViewModel instelling)
        {
            if (string.IsNullOrEmpty(instelling.Land))
            {
                return instelling.Adres + "\n" + instelling.Plaats;
            }
            string adres = instelling.AdresBuitenland1;
            if (!string.IsNullOrEmpty(instelling.AdresBuitenland2))
            {
                adres = adres + "\n" + instelling.AdresBuitenland2;
            }
            if (!string.IsNullOrEmpty(instelling.AdresBuitenland3))
            {
                adres = adres + "\n" + instelling.AdresBuitenland3;
            }
            return adres + "\n" + instelling.Land;
        }

        /// <summary>
        /// Takes the kind and type as strings and parses the kind back into InstellingSoort. Only
        /// Koinr gets the fixed text LA112; every other kind, and text that does not parse, is
        /// described by OpvangBeschrijvingHelper.
        /// </summary>
        private string BepaalOpvangBeschrijving(string soortOpvang, string typeOpvang)
        {
            string opvangSoort;
            if (Enum.TryParse(soortOpvang, out InstellingSoort soortInstelling))
            {
                switch (soortInstelling)
                {
                    case InstellingSoort.Koinr:
                        opvangSoort = Resources.Resources.LA112;
                        break;
                    default:
                        opvangSoort = OpvangBeschrijvingHelper.BepaalOpvangBeschrijving(soortOpvang, typeOpvang);
                        break;
                }
            }
            else
            {
                opvangSoort = OpvangBeschrijvingHelper.BepaalOpvangBeschrijving(soortOpvang, typeOpvang);
            }

            return opvangSoort;
        }

        /// <summary>
        /// Collects the Burger and then the partner, each only when their DoelgroepType is not
        /// Geen, and builds one text per person whose type has a case below. Types without a case
        /// add no text, so the text list can be shorter than Doelgroepers.
        /// </summary>
        private void MapDoelgroepers(KotKlantbeeldModel klantbeeld)
        {
            Doelgroepers = new List<KotKlantbeeldPersoonModel>();
            if (klantbeeld.Burger.DoelgroepType != DoelgroepType.Geen)
            {
                Doelgroepers.Add(klantbeeld.Burger);
            }

            if (klantbeeld.Burger.ToeslagPartner != null && klantbeeld.Burger.ToeslagPartner.DoelgroepType != DoelgroepType.Geen)
            {
                Doelgroepers.Add(klantbeeld.Burger.ToeslagPartner);
            }

            ShowDoelgroepInfo = Doelgroepers != null && Doelgroepers.Any();
            var doelgroeperteksts = new List<string>();
            foreach (var doelgroeper in Doelgroepers)
            {
                string persoon = doelgroeper.VolledigeNaam;
                // The main person is shown as the uppercased LA209 resource instead of their full
                // name; the partner keeps their name.
                if (doelgroeper.BSN.Equals(klantbeeld.Burger.BSN))
                {
                    persoon = Resources.Resources.LA209.ToUpper();
                }

                switch (doelgroeper.DoelgroepType)
                {
                    case DoelgroepType.Inburgeringscursus:
                        doelgroeperteksts.Add(string.Format(Resources.Resources.LA206, persoon));
                        break;

                    case DoelgroepType.Opleiding:
                        doelgroeperteksts.Add(string.Format(Resources.Resources.LA202, persoon));
                        break;

                    case DoelgroepType.TrajectNaarWerk:
                        doelgroeperteksts.Add(string.Format(Resources.Resources.LA205, persoon));
                        break;

                    case DoelgroepType.TrajectNaarWerkViaUwv:
                        doelgroeperteksts.Add(string.Format(Resources.Resources.LA203, persoon));
                        break;

                    case DoelgroepType.TrjactNaarWerkViaGemeente:
                        doelgroeperteksts.Add(string.Format(Resources.Resources.LA204, persoon));
                        break;
                }
            }

            DoelgroeperTeksten = doelgroeperteksts;
        }

        /// <summary>
        /// Runs FillData even when the klantbeeld refresh fails with a KlantbeeldException. In that
        /// case the failure goes to the business layer and FillData gets whatever klantbeeld the
        /// service still holds, with null reported care.
        /// </summary>
        private async Task GetKlantbeeld()
        {
            AfgenomenOpvangGegevensModel afgenomenOpvang = null;

            try
            {
                await KotKlantbeeldService.Instance.GetOrRefreshKotKlantbeeld(_peilDatum.ToAppDateFormat());

                //We need to do this after refreshing KotKlantbeeld to make sure the data comes from the same moment
                afgenomenOpvang = await GetAfgenomenOpvang();
            }
            catch (KlantbeeldException ex)
            {
                ((App)Application.Current).BusinessLayer.HandleKlantbeeldException(ex);
            }

            // FillData failures are logged and not rethrown, so IsBusy is still cleared and the
            // page counts as loaded.
            try
            {
                await FillData(KotKlantbeeldService.Instance.KotKlantbeeld, afgenomenOpvang);
            }
            catch (Exception ex)
            {
                Analytics.TrackHandledException(ex,
                    new Dictionary<string, string>
                    {
                        {"Method", "FillData"}, {"ExceptionMessage", ex.Message ?? ""}, {"StackTrace", ex.StackTrace ?? ""}, {"InnerException", $"{ex.InnerException}"}, {"InnerException StackTrace", ex.InnerException?.StackTrace ?? ""}
                    });
            }

            IsBusy = false;
            HasLoadedForFirstTime = true;
        }

        /// <summary>
        /// Reported care is only fetched when the reference year equals FixedMpoYear, the refresh
        /// call returns true and the user is a pilot participant, where null counts as not a
        /// participant. It also needs the year refresh to succeed; in all other cases it returns
        /// null. IsMpoPilotEnabled is set to false on the non-pilot path and to the participant
        /// answer otherwise.
        /// </summary>
        private async Task<AfgenomenOpvangGegevensModel> GetAfgenomenOpvang()
        {
            //Get isPilotDeelnemer
            //First check if the year is MpoPilotYear
            bool isMpoPilotYear = _peilDatum.Year == GlobalAppSettings.Settings.FixedMpoYear;
            bool hasBsnAfgenomenToCallApi = isMpoPilotYear ? await AfgenomenOpvangService.Instance.RefreshIsPilotDeelnemerAsync(false) : false;
            if (hasBsnAfgenomenToCallApi)
            {
                bool? isPilotDeelnemer = await AfgenomenOpvangService.Instance.GetIsPilotDeelnemerAsync(true);
                Analytics.TrackEvent("IsPilotGebruiker", StringHelper.ConvertToJaNee(isPilotDeelnemer));
                IsMpoPilotEnabled = isPilotDeelnemer.GetValueOrDefault();

                if (IsMpoPilotEnabled)
                {
                    int yearToLoad = _peilDatum.Year;
                    bool isRefreshed = await AfgenomenOpvangService.Instance.RefreshAfgenomenOpvangForYear(yearToLoad, false);
                    if (isRefreshed)
                    {
                        return await AfgenomenOpvangService.Instance.GetAfgenomenOpvangForYear(yearToLoad);
                    }
                }
            }
            else
            {
                IsMpoPilotEnabled = false;
            }

            return null;
        }

        /// <summary>
        /// Picks the current institutions for the reference date and the pilot flag. It then loads
        /// an optional photo from local storage, stored under the SHA-256 hash of the BSN plus
        /// ".png".
        /// </summary>
        private KotKindViewModel MapKinderenToViewModel(KotKlantbeeldKindModel klantbeeldKind)
        {
            var actueleInstellingen = ValidationService.GetInstellingen(klantbeeldKind, _peilDatum, false, IsMpoPilotEnabled);
            string fileName = HashingService.ComputeSha256Hash(klantbeeldKind.BSN) + ".png";
            bool hasFoto = LocalStorage.FileExists(fileName);
            ImageSource imageSource = null;

            if (hasFoto)
            {
                try
                {
                    // The decrypted bytes are read once, and the stream factory wraps them in a
                    // fresh MemoryStream on each call, so the image can be loaded more than once.
                    // If reading fails, HasFoto is set back to false and Foto stays null.
                    byte[] bytes = LocalStorage.ReadEncryptedImage(fileName);
                    imageSource = ImageSource.FromStream(() =>
                    {
                        var stream = new System.IO.MemoryStream(bytes);
                        return stream;
                    });
                }
                catch (Exception ex)
                {
                    Analytics.TrackHandledException(ex,
                        new Dictionary<string, string>
                        {
                            {"Method", "MapKinderenToViewModel"}, {"ExceptionMessage", ex.Message ?? ""}, {"StackTrace", ex.StackTrace ?? ""}, {"InnerException", $"{ex.InnerException}"}, {"InnerException StackTrace", ex.InnerException?.StackTrace ?? ""}
                        });
                    hasFoto = false;
                }
            }

            // With the pilot flag on, the text is LA303 with the chosen year. Otherwise it is
            // LA075 with the reference date when the chosen year is the current year, LA106 when
            // it is earlier, and LA105 when it is later.
            string hasNoKotThisYearText = IsMpoPilotEnabled ? string.Format(Resources.Resources.LA303, GlobalAppSettings.Settings.ChosenYear) : GlobalAppSettings.Settings.ChosenYear == DateTimeService.Instance.Now.Year ? string.Format(Resources.Resources.LA075, _peilDatum.ToAppDateFormat()) : GlobalAppSettings.Settings.ChosenYear < DateTimeService.Instance.Now.Year ? string.Format(Resources.Resources.LA106, GlobalAppSettings.Settings.ChosenYear) : string.Format(Resources.Resources.LA105, GlobalAppSettings.Settings.ChosenYear);
            // The "had KOT this year" flags count all the child's institutions, while the "current
            // KOT" flags count only those current at the reference date, so a child can have had
            // childcare this year yet have none current.
            var viewModel = new KotKindViewModel
            {
                BSN = klantbeeldKind.BSN,
                VolledigeNaam = klantbeeldKind.VolledigeNaam,
                ActueleInstellingen = MapInstellingen(actueleInstellingen),
                GeenKotGehadDitJaar = klantbeeldKind.Instellingen.Count == 0,
                KotGehadDitJaar = klantbeeldKind.Instellingen.Count > 0,
                HeeftActueleKot = actueleInstellingen.Count > 0,
                GeenActueleKot = actueleInstellingen.Count == 0,
                GeenActueleKotTekst = hasNoKotThisYearText,
                Foto = imageSource,
                HasFoto = hasFoto
            };

            return viewModel;
        }

        /// <summary>
        /// Fields are copied from each institution except OpvangType, which comes from the deeljaar
        /// chosen for the reference date and pilot flag. The accessibility text is formatted with
        /// the institution name.
        /// </summary>
        private List<InstellingViewModel> MapInstellingen(List<KotKlantbeeldInstellingModel> actueleInstellingen)
        {
            var instellingen = new List<InstellingViewModel>();
            foreach (var instelling in actueleInstellingen)
            {
                var deeljaar = ValidationService.GetDeeljaar(instelling, _peilDatum, IsMpoPilotEnabled);

                instellingen.Add(new InstellingViewModel
                {
                    Id = instelling.Id,
                    Naam = instelling.Naam,
                    Adres = instelling.Adres,
                    Plaats = instelling.Plaats,
                    Land = instelling.Land,
                    InstellingSoort = instelling.InstellingSoort,
                    OpvangType = deeljaar.OpvangType,
                    AdresBuitenland1 = instelling.AdresBuitenland1,
                    AdresBuitenland2 = instelling.AdresBuitenland2,
                    AdresBuitenland3 = instelling.AdresBuitenland3,
                    A11yMeerInfoNaam = string.Format(Resources.Resources.AC028, instelling.Naam),
                });
            }

            return instellingen;
        }

        /// <summary>
        /// Exceptions are swallowed so that statistics can never break FillData. The partner count
        /// is the size of Personen, so it is 1 or 2.
        /// </summary>
        private void LogStatistics(List<KotKindViewModel> kinderen,
            List<KotKlantbeeldPersoonModel> personen)
        {
            try
            {
                if (!analyticsDone)
                {
                    Analytics.TrackEvent("Toeslagen", "klantbeeld-laden", "aantal-kinderen", kinderen.Count);
                    Analytics.TrackEvent("Toeslagen", "klantbeeld-laden", "aantal-partners", personen.Count);
                    Analytics.TrackEvent("Diversen", "FotoGebruikt", StringHelper.ConvertToJaNee(kinderen.Any(x => x.HasFoto is true)));
                    analyticsDone = true;
                }
            }
            catch (Exception)
            {
                // ignored
            }
        }
    }
}
