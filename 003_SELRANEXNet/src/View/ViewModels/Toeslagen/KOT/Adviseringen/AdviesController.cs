/*
 * Leads the user through an advice flow for one childcare institution and child, where the monthly
 * hours in the klantbeeld differ from the hours in the data from AfgenomenOpvangDataService. Start
 * fills the shared fields and returns the first page. Every later page gets callbacks on this
 * controller, so control comes back here after each answer. MonthSelected must run before the
 * handlers and list builders that read _selectedMonth. Each path ends on a ConclusiePage, on a
 * summary page whose submit actions send changes through UpdateOpvang, or on a cancel back to
 * OpvangJaaroverzichtViewModel.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using SELRANEX.Net.Configuration;
using SELRANEX.Net.Data.Entities;
using SELRANEX.Net.Data.Enums;
using SELRANEX.Net.Data.Models.Toeslagen;
using SELRANEX.Net.Helpers;
using SELRANEX.Net.Resources;
using SELRANEX.Net.Services.Data;
using SELRANEX.Net.Services.Klantbeeld;
using SELRANEX.Net.View.ViewModels.Framework;
using SELRANEX.Net.View.ViewModels.Toeslagen.KOT.OpvangWijzigen;
using SELRANEX.Net.View.ViewModels.Toeslagen.KOT.OpvangWijzigen.Samenvatting;
using Xamarin.Forms;
using BraroNix.Analytics;
using DateTimeHelper = SELRANEX.Net.Helpers.DateTimeHelper;
using StringHelper = SELRANEX.Net.Helpers.StringHelper;
using SELRANEX.Net.View.Pages.Toeslagen.KOT.Adviseringen;

namespace SELRANEX.Net.View.ViewModels.Toeslagen.KOT.Adviseringen
{
    /// <summary>
    /// One instance holds the state for one run of the flow. Its fields are set in Start and
    /// MonthSelected and are read by every callback after that, so the instance has to stay alive
    /// while its pages are on the navigation stack.
    /// </summary>
    public class AdviesController : BaseController
    {
        /// <summary>
        /// Year table of hour differences passed to Start. It is only used to build
        /// _monthsWithValidDifferences.
        /// </summary>
        KooDifferenceYearTable _kooDifferenceTable;

        /// <summary>
        /// Months taken from _kooDifferenceTable by KooDifferenceLogic. Both the month selection
        /// list and every later lookup for the chosen month use this list.
        /// </summary>
        List<MonthlyKooDifference>  _monthsWithValidDifferences;
        /// <summary>
        /// Period info from the caller. It supplies KooId, ChildBsn and Year, which are used to
        /// find the institution and the child and to build dates.
        /// </summary>
        AfgenomenUrenKooPeriodeInfo _afgenomenUrenKooPeriodeInfo;

        /// <summary>
        /// The month picked on the month selection page. It is null until MonthSelected runs, and
        /// the builders and OnCorrectHoursSelected read its Month.
        /// </summary>
        MonthSelector _selectedMonth;

        /// <summary>
        /// Institution model from ZoekInstellingHelper, cast with 'as'. It is null when the
        /// returned model is not a KotKlantbeeldInstellingModel.
        /// </summary>
        KotKlantbeeldInstellingModel _chosenKlantbeeldInstelling;
        /// <summary>
        /// Child from the klantbeeld, matched on ChildBsn in Start. The handlers look the child up
        /// again instead of reading this field.
        /// </summary>
        KotKlantbeeldKindModel       _klantbeeldKind;
        bool                         _isUnknownChosenKlantbeeldInstelling;
        /// <summary>
        /// Set from the Start argument. When it is true, Start opens the new-LRK page instead of
        /// the month selection page.
        /// </summary>
        bool                         _instellingNietInKlantbeeld;

        /// <summary>
        /// This institution's entry in the data from AfgenomenOpvangDataService. Its Jaaroverzicht
        /// supplies per-month hours, contract end date, rate and KinderopvangSoort.
        /// </summary>
        KOInstelling _chosenInstellingUitLevering;

        /// <summary>
        /// Stores the inputs, resolves the institution and child, and returns the first page
        /// without navigating. The caller is expected to push the returned page.
        /// </summary>
        public async Task<Page> Start(KooDifferenceYearTable kooDifferenceYearTable, AfgenomenUrenKooPeriodeInfo afgenomenUrenKooPeriodeInfo,
                                      bool instellingNietInKlantbeeld)
        {
            _afgenomenUrenKooPeriodeInfo    = afgenomenUrenKooPeriodeInfo;
            _kooDifferenceTable             = kooDifferenceYearTable;
            _instellingNietInKlantbeeld     = instellingNietInKlantbeeld;
            // Computed once here and passed to MonthSelectionViewModel. The list the user sees and
            // the list searched in MonthSelected are therefore the same list.
            _monthsWithValidDifferences     = KooDifferenceLogic.GetMonthsWithValidDifferences(_kooDifferenceTable);
            // The helper finds or creates a model for KooId and ChildBsn. Because of the 'as'
            // cast, any other model type leaves the field null.
            _chosenKlantbeeldInstelling     = await ZoekInstellingHelper.FindOrCreateInstellingModel(_afgenomenUrenKooPeriodeInfo.KooId, _afgenomenUrenKooPeriodeInfo.ChildBsn)
                                                     as KotKlantbeeldInstellingModel;
            // The null-conditional chain gives null when the delivered data, its children, the
            // matching child or its institutions are missing, or when no institution has the same
            // IdKoi as KooId.
            _chosenInstellingUitLevering = AfgenomenOpvangDataService.Instance.AfgenomenOpvangGegevens?.Kinderen?
                                                                     .Find(x => x.Bsn.Equals(_afgenomenUrenKooPeriodeInfo.ChildBsn))?
                                                                     .Instellingen?
                                                                     .Find(x => x.IdKoi.Equals(_afgenomenUrenKooPeriodeInfo.KooId));
            // Unlike the lookup above, this chain has no null checks. List.Find returns null when
            // no child has a matching BSN.
            _klantbeeldKind = KotKlantbeeldService.Instance.KotKlantbeeld.Burger.Beschikking.Kinderen
                                                  .Find(x => x.BSN.Equals(_afgenomenUrenKooPeriodeInfo.ChildBsn));

            // For an institution not in the klantbeeld, no month is chosen. That path continues in
            // OnNewLrkOptionSelected, which does not read _selectedMonth.
            if (_instellingNietInKlantbeeld)
                return new NewLrkSituationPage
                {
                BindingContext = new NewLrkSituationViewModel(OnNewLrkOptionSelected,
                                                              OnCancel)
                };

            // Default path. MonthSelected is the callback, so _selectedMonth is set before any
            // later handler in this path runs.
            return new Pages.Toeslagen.Adviseringen.MonthSelectionPage
            {
            BindingContext = new MonthSelectionViewModel(_monthsWithValidDifferences,
                                                         MonthSelected,
                                                         OnCancel)
            };
        }

        /// <summary>
        /// Callback from MonthSelectionViewModel. It is async void, so the caller cannot await it.
        /// It stores the month for later steps and opens the next page based on that month's
        /// difference entry.
        /// </summary>
        async void MonthSelected(MonthSelector selectedMonth)
        {
            // Must be set before any page is pushed, because CreateKoiDataWithoutDifferenceForUser
            // and all later callbacks read _selectedMonth.
            _selectedMonth = selectedMonth;

            // Matches on the Month value of the selector against the entries built in Start.
            var kooDifferenceForSelectedMonth = _monthsWithValidDifferences.Find(x => x.Month == selectedMonth.Month);

            // When the institution's hours for the month are missing or out of bounds, there is no
            // usable difference to choose from. The flow goes straight to a conclusion that shows
            // the two hour values without a difference row.
            if (kooDifferenceForSelectedMonth.IsKooHoursMissing || kooDifferenceForSelectedMonth.IsKooHoursOutOfBounds)
            {
                var conclusieViewModel = new ConclusieViewModel(CreateKoiDataWithoutDifferenceForUser(),
                                                                OnCancel, true, _chosenKlantbeeldInstelling.Naam);
                await GetCurrentPage().Navigation.PushAsync(new Pages.Toeslagen.Adviseringen.ConclusiePage
                {
                BindingContext = conclusieViewModel
                });
            }

            else
            {
                // Otherwise the user says which set of hours is correct, and the answer arrives in
                // OnCorrectHoursSelected.
                var correctHoursSelectionViewModel =
                new CorrectHoursSelectionViewModel(kooDifferenceForSelectedMonth, _afgenomenUrenKooPeriodeInfo, OnCorrectHoursSelected,
                                                   OnCancel);
                await GetCurrentPage().Navigation.PushAsync(new Pages.Toeslagen.Adviseringen.CorrectHoursSelectionPage
                {
                BindingContext = correctHoursSelectionViewModel
                });
            }
        }

        /// <summary>
        /// Handles the choice on the new-LRK page. Forgotten opens the start-date page of the
        /// change flow, and UnknownLrk opens a conclusion with the institution details.
        /// </summary>
        async void OnNewLrkOptionSelected(SelectorEnumViewModel<NewLrkSelectorItem> selectedOption)
        {
            // Looks up the child again from the klantbeeld by ChildBsn, the same match Start uses
            // for _klantbeeldKind.
            var    childToEdit    = KotKlantbeeldService.Instance.KotKlantbeeld.Burger.Beschikking.Kinderen
                                                        .Find(x => x.BSN.Equals(_afgenomenUrenKooPeriodeInfo.ChildBsn));
            // Each case fills this in, and it is sent after navigation.
            string analyticsAction = string.Empty;
            ContentPage page;
            // Only the two enum values below are handled. Any other value throws before a page is
            // pushed or an event is sent.
            switch (selectedOption.Option)
            {
                case NewLrkSelectorItem.Forgotten:
                    // Hands over to the OpvangWijzigen start-date page with
                    // EditFlow.OpvangStartenVanuitAdviesFlow, passing both the klantbeeld
                    // institution and the institution from the delivered data.
                    page = new Pages.Toeslagen.OpvangWijzigen.SelectStartDatePage
                    {
                    BindingContext = new SelectStartDateViewModel(
                    childToEdit, EditFlow.OpvangStartenVanuitAdviesFlow, _chosenKlantbeeldInstelling, _chosenInstellingUitLevering)
                    };
                    analyticsAction = "VergetenOpvangOpTeGevenDitWilIkAlsnogDoen";
                    break;
                case NewLrkSelectorItem.UnknownLrk:
                    // CreateNewLrkKoiDataForUser reads no month data, so this conclusion works
                    // without _selectedMonth.
                    var conclusieViewModel = new ConclusieViewModel(CreateNewLrkKoiDataForUser(), OnCancel, false, _chosenKlantbeeldInstelling.Naam);
                    page = new Pages.Toeslagen.Adviseringen.ConclusiePage
                    {
                    BindingContext = conclusieViewModel
                    };
                    analyticsAction = "DezeOpvangKenIkNiet";
                    break;
                default:
                    throw new Exception($"Invalid option for NewLrkSituationViewModel");
            }

            // The event is sent only after PushAsync finishes. If navigation throws, no event is
            // recorded.
            await GetCurrentPage().Navigation.PushAsync(page);

            Analytics.TrackEvent("RadioButtons", analyticsAction);
        }

        /// <summary>
        /// Handles the answer on the correct-hours page with three cases: the klantbeeld hours, the
        /// institution hours, or don't know. Each case pushes a page and records a RadioButtons
        /// event.
        /// </summary>
        async void OnCorrectHoursSelected(SelectorEnumViewModel<CorrectHoursSelectorItem> selectedCorrectHoursOption)
        {
            string     analyticsAction = string.Empty;
            ContentPage page;
            // The name is read up front because two of the three cases pass it to their view
            // model.
            var        instellingNaam = _chosenKlantbeeldInstelling.Naam;
            switch (selectedCorrectHoursOption.Option)
            {
                // The klantbeeld hours are correct. The next page asks about contact with the
                // institution, and the answer arrives in OnHadContactWithKoi.
                case CorrectHoursSelectorItem.BurgerGelijk:
                    page = new Pages.Toeslagen.Adviseringen.KlantbeeldIsCorrectPage
                    {
                    BindingContext = new KlantbeeldIsCorrectViewModel(instellingNaam, OnHadContactWithKoi, OnCancel)
                    };
                    analyticsAction = "DeUrenVolgensDeBurgerZijnJuist";
                    break;
                // The institution hours are correct. KooIsCorrectViewModel gets the chosen month,
                // and the user's answer arrives in OnUseKoiData.
                case CorrectHoursSelectorItem.OpvangGelijk:
                    page = new Pages.Toeslagen.Adviseringen.KooIsCorrectPage
                    {
                    BindingContext = new KooIsCorrectViewModel(_selectedMonth.Month, OnUseKoiData, OnCancel)
                    };
                    analyticsAction = "DeUrenVolgensDeOpvangZijnJuist";
                    break;
                // Don't know. The conclusion shows the full comparison, difference included, from
                // CreateKoiDataForUser.
                case CorrectHoursSelectorItem.IDontKnow:
                    var conclusieViewModel = new ConclusieViewModel(CreateKoiDataForUser(), OnCancel, true, instellingNaam);
                    page = new Pages.Toeslagen.Adviseringen.ConclusiePage
                    {
                    BindingContext = conclusieViewModel
                    };
                    analyticsAction = "IkWeetNietWelkeUrenJuistZijn";
                    break;
                // Any value outside the three cases throws before navigation or analytics.
                default:
                    throw new Exception($"Invalid option for CorrectHoursSelectionViewModel");
            }

            // Same order as in OnNewLrkOptionSelected: navigate first, then record the event.
            await GetCurrentPage().Navigation.PushAsync(page);

            Analytics.TrackEvent("RadioButtons", analyticsAction);
        }

        /// <summary>
        /// Shows a conclusion with the full comparison. Which of the two conclusion variants
        /// appears depends on the option the user picked.
        /// </summary>
        async void OnHadContactWithKoi(SelectorItemViewModel hadContactWithKoiOption)
        {
            // The branch compares the option's Naam with resource LA314, so it follows the
            // displayed text. Changing that resource or the option's label changes which branch
            // runs.
            if (hadContactWithKoiOption.Naam.Equals(Resources.Resources.LA314))
            {
                // This variant passes false and an empty institution name to ConclusieViewModel.
                var conclusieViewModel = new ConclusieViewModel(CreateKoiDataForUser(), OnCancel, false, string.Empty);
                await GetCurrentPage().Navigation.PushAsync(new Pages.Toeslagen.Adviseringen.ConclusiePage
                {
                BindingContext = conclusieViewModel
                });
            }
            else
            {
                // Any other answer passes true with the institution name. Only this branch records
                // an analytics event.
                var conclusieViewModel = new ConclusieViewModel(CreateKoiDataForUser(), OnCancel, true,
                                                                _chosenKlantbeeldInstelling.Naam);
                await GetCurrentPage().Navigation.PushAsync(new Pages.Toeslagen.Adviseringen.ConclusiePage
                {
                BindingContext = conclusieViewModel
                });
                Analytics.TrackEvent("RadioButtons", "NogGeenContactGehadMetKOO");
            }
        }

        /// <summary>
        /// Handles the answer on the institution-hours-are-correct page. LA310 builds one or two
        /// change sets from the institution's monthly data and opens the summary. LA311 leaves the
        /// flow without confirmation.
        /// </summary>
        async void OnUseKoiData(SelectorItemViewModel useKoiDataOption)
        {
            // Both branches match on the option's Naam against resource strings. An option that
            // matches neither does nothing.
            if (useKoiDataOption.Naam.Equals(Resources.Resources.LA310))
            {
                // The child supplies the BSN for UpdateOpvang and the name in the summary title.
                var klantbeeldKind = KotKlantbeeldService
                                            .Instance.KotKlantbeeld.Burger.Beschikking.Kinderen
                                            .Find(x => x.BSN.Equals(_afgenomenUrenKooPeriodeInfo.ChildBsn));

                // First check: the institution's Jaaroverzicht shows a definite stop for the
                // month. This test comes first, so it overrides the two checks below.
                bool    kooHeeftDefinitieveStop        =
                KooDifferenceLogic.HasDefinitieveStop(_chosenInstellingUitLevering.Jaaroverzicht,
                                                      _selectedMonth.Month.ToMonthNumber());
                // The klantbeeld already covers the whole month for this institution in this year.
                bool    kooIsFullMonthInKlantbeeld     =
                KooDifferenceLogic.IsFullMonthInKlantbeeld(_selectedMonth.Month.ToMonthNumber(), _afgenomenUrenKooPeriodeInfo.Year,
                                                           _chosenKlantbeeldInstelling);
                // The klantbeeld has a temporary stop in the month. The next step treats this the
                // same as a full month.
                bool    klantbeeldBevatTijdelijkeStop2 =
                KooDifferenceLogic.BevatKlantbeeldTijdelijkeStopVoorMaand(_selectedMonth.Month.ToMonthNumber(),
                                                                          _afgenomenUrenKooPeriodeInfo.Year, _chosenKlantbeeldInstelling);

                // One entry per change the summary submits.
                List<DeelWijzigingViewModel> wijzigingenViewModels;
                // With a definite stop, the month is split into two changes: care up to the
                // contract end date, then zero hours from the day after it.
                if (kooHeeftDefinitieveStop)
                    wijzigingenViewModels = new List<DeelWijzigingViewModel>
                    {
                    CreateDeelWijzigingViewModelUntilDefinitieveStop(klantbeeldKind),
                    CreateDeelWijzigingViewModelForDefinitieveStop(klantbeeldKind)
                    };
                else if (kooIsFullMonthInKlantbeeld || klantbeeldBevatTijdelijkeStop2)
                    wijzigingenViewModels = new List<DeelWijzigingViewModel>
                    {
                    CreateDeelWijzigingViewModelForFullMonth(klantbeeldKind)
                    };
                else
                    wijzigingenViewModels = new List<DeelWijzigingViewModel>
                    {
                    CreateDeelWijzigingViewModelForPartialMonth(klantbeeldKind)
                    };

                // Hands the change sets to the summary flow with
                // EditFlow.AdviserenOverKoiLeveringFlow. The title is LA149 filled with the
                // child's full name. OnCancel is the summary's cancel callback.
                var samenvattingController = new SamenvattingController();
                var page = samenvattingController.StartKotSamenvatting(
                string.Format(Resources.Resources.LA149, klantbeeldKind.VolledigeNaam), Resources.Resources.LA142,
                _afgenomenUrenKooPeriodeInfo.Year, EditFlow.AdviserenOverKoiLeveringFlow,
                wijzigingenViewModels, OnCancel);

                await GetCurrentPage().Navigation.PushAsync(page);
            }

            // Second check on the same option. With LA311 the flow closes without a confirmation
            // dialog.
            if (useKoiDataOption.Naam.Equals(Resources.Resources.LA311)) OnCancelInstantly();
        }

        /// <summary>
        /// Rows for a conclusion: institution name and id, month name, klantbeeld hours,
        /// institution hours, and the difference, each taken from the chosen month's entry in
        /// _monthsWithValidDifferences.
        /// </summary>
        List<WijzigingsRegel> CreateKoiDataForUser()
        {
            // Throws if called before MonthSelected, since _selectedMonth is still null then.
            var selectedMonthNumber       = _selectedMonth.Month.ToMonthNumber();
            var kooDifferenceForSelectedMonth =
            _monthsWithValidDifferences.Find(x => x.Month == _selectedMonth.Month);
            // The month name uses the nl-NL culture with its first letter made upper case, so
            // month number 3 shows as "Maart".
            var maandOmschrijving         =
            StringHelper.FirstCharToUpper(CultureInfo.GetCultureInfo("nl-NL").DateTimeFormat.GetMonthName(selectedMonthNumber));
            return new List<WijzigingsRegel>
                   {
                   new WijzigingsRegel
                   {
                   // Label and value pairs. The id label depends on IsBuitenlandseInstelling, and
                   // the last row sets IsLastListItem.
                   Label = Resources.Resources.LA055,
                   Waarde = _chosenKlantbeeldInstelling.Naam
                   },
                   new WijzigingsRegel
                   {
                   Label = _chosenKlantbeeldInstelling.IsBuitenlandseInstelling ? Resources.Resources.LA034 : Resources.Resources.LA033,
                   Waarde = _chosenKlantbeeldInstelling.Id
                   },
                   new WijzigingsRegel
                   {
                   Label = Resources.Resources.LA319,
                   Waarde = maandOmschrijving
                   },
                   new WijzigingsRegel
                   {
                   Label = Resources.Resources.LA276,
                   Waarde = kooDifferenceForSelectedMonth.KlantbeeldRoundedHours.ToString()
                   },
                   new WijzigingsRegel
                   {
                   Label = Resources.Resources.LA277,
                   Waarde = kooDifferenceForSelectedMonth.KooRoundedHours.ToString()
                   },
                   new WijzigingsRegel
                   {
                   Label = Resources.Resources.LA320,
                   Waarde = kooDifferenceForSelectedMonth.RoundedDifference.ToString(),
                   IsLastListItem = true
                   }
                   };
        }

        /// <summary>
        /// Same rows as CreateKoiDataForUser, minus the difference row. It is used when the
        /// institution's hours are missing or out of bounds.
        /// </summary>
        List<WijzigingsRegel> CreateKoiDataWithoutDifferenceForUser()
        {
            // Reached only from MonthSelected, after _selectedMonth has been set.
            var selectedMonthNumber       = _selectedMonth.Month.ToMonthNumber();
            var kooDifferenceForSelectedMonth =
            _monthsWithValidDifferences.Find(x => x.Month == _selectedMonth.Month);
            var maandOmschrijving         =
            StringHelper.FirstCharToUpper(CultureInfo.GetCultureInfo("nl-NL").DateTimeFormat.GetMonthName(selectedMonthNumber));
            return new List<WijzigingsRegel>
                   {
                   new WijzigingsRegel
                   {
                   // When IsKooHoursMissing is true, the institution-hours row shows resource
                   // LA321 instead of a number.
                   Label = Resources.Resources.LA055,
                   Waarde = _chosenKlantbeeldInstelling.Naam
                   },
                   new WijzigingsRegel
                   {
                   Label = _chosenKlantbeeldInstelling.IsBuitenlandseInstelling ? Resources.Resources.LA034 : Resources.Resources.LA033,
                   Waarde = _chosenKlantbeeldInstelling.Id
                   },
                   new WijzigingsRegel
                   {
                   Label = Resources.Resources.LA319,
                   Waarde = maandOmschrijving
                   },
                   new WijzigingsRegel
                   {
                   Label = Resources.Resources.LA276,
                   Waarde = kooDifferenceForSelectedMonth.KlantbeeldRoundedHours.ToString()
                   },
                   new WijzigingsRegel
                   {
                   Label = Resources.Resources.LA277,
                   Waarde = kooDifferenceForSelectedMonth.IsKooHoursMissing ? Resources.Resources.LA321 : kooDifferenceForSelectedMonth.KooRoundedHours.ToString()
                   }
                   };
        }

        /// <summary>
        /// Conclusion rows for the new-LRK path: name, id, and a care description built from
        /// InstellingSoort and KinderopvangType. No month data is used.
        /// </summary>
        List<WijzigingsRegel> CreateNewLrkKoiDataForUser()
        {
            return new List<WijzigingsRegel>
                   {
                   new WijzigingsRegel
                   {
                   // The id label switches between LA034 and LA033 depending on
                   // IsBuitenlandseInstelling, the same rule as in the other builders.
                   Label = Resources.Resources.LA055,
                   Waarde = _chosenKlantbeeldInstelling.Naam
                   },
                   new WijzigingsRegel
                   {
                   Label = _chosenKlantbeeldInstelling.IsBuitenlandseInstelling ? Resources.Resources.LA034 : Resources.Resources.LA033,
                   Waarde = _chosenKlantbeeldInstelling.Id
                   },
                   new WijzigingsRegel
                   {
                   Label = Resources.Resources.LA046,
                   Waarde = OpvangBeschrijvingHelper.BepaalOpvangBeschrijving(_chosenKlantbeeldInstelling.InstellingSoort,
                                                                            _chosenKlantbeeldInstelling.KinderopvangType)
                   }
                   };
        }

        /// <summary>
        /// First change for a definite stop. It runs from the first of the selected month to the
        /// contract end date in the institution data, with hours converted for that part of the
        /// month.
        /// </summary>
        DeelWijzigingViewModel CreateDeelWijzigingViewModelUntilDefinitieveStop(KotKlantbeeldKindModel klantbeeldKind)
        {
            var selectedMonthNumber = _selectedMonth.Month.ToMonthNumber();
            // Month entry in the institution's Jaaroverzicht, matched on Maandnummer. It is null
            // if _chosenInstellingUitLevering is null or the month is absent.
            var koiChosenMonth      =
            _chosenInstellingUitLevering?.Jaaroverzicht.Find(x => x.Maandnummer == selectedMonthNumber);
            // The change always starts on the first day of the chosen month, for example 1 March
            // of the period year.
            var ingangsdatum        = new DateTime(_afgenomenUrenKooPeriodeInfo.Year, selectedMonthNumber, 1);
            // Null when the month entry is missing. GetValueOrDefault turns a missing
            // EinddatumContract into DateTimeOffset's default before UtcDateTime is taken.
            var einddatum           = koiChosenMonth?.EinddatumContract.GetValueOrDefault().UtcDateTime;
            var basisschool         =
            KooDifferenceLogic.ConvertToGaatNaarBasisschool(_chosenKlantbeeldInstelling.KinderopvangType);
            // Hours are rounded up to whole hours, for example 37.2 becomes 38. A missing month
            // entry gives 0.
            var afgerondeOpvangUren =
            Math.Ceiling(koiChosenMonth?.AfgenomenOpvanguren ?? 0);

            // Converts the rounded hours to a monthly figure for the part of the month from
            // ingangsdatum to einddatum. It uses GlobalAppSettings' ChosenYear and not the period
            // year.
            var omgerekendeUrenPerMaand = DeeljaarCalculator.CalculateNominalHoursForMonthWithinTerm(
            GlobalAppSettings.Settings.ChosenYear, selectedMonthNumber, afgerondeOpvangUren,
            ingangsdatum, einddatum.GetValueOrDefault());

            var instellingsSoort =
            OpvangBeschrijvingHelper.BepaalOpvangBeschrijving(_chosenKlantbeeldInstelling.InstellingSoort,
                                                              _chosenKlantbeeldInstelling.KinderopvangType);

            // For Gastouderopvang, the school flag and the description come from the month's
            // KinderopvangSoort in the institution data instead of from the klantbeeld's
            // KinderopvangType.
            if (_chosenKlantbeeldInstelling.InstellingSoort == InstellingSoort.Gastouderopvang)
            {
                basisschool = KooDifferenceLogic.ConvertToGaatNaarBasisschool(koiChosenMonth?.KinderopvangSoort ?? 0);

                instellingsSoort =
                OpvangBeschrijvingHelper.BepaalOpvangBeschrijving(InstellingSoort.Gastouderopvang,
                                                                  koiChosenMonth?.KinderopvangSoort ?? 0);
            }

            // The rows end with LA322 filled with the day after einddatum. SubmitAction sends the
            // converted hours, cast to int, together with the institution's average rate.
            return new DeelWijzigingViewModel
                   {
                   Regels = new List<WijzigingsRegel>
                            {
                            new WijzigingsRegel
                            {
                            Label = Resources.Resources.LA055,
                            Waarde = _chosenKlantbeeldInstelling.Naam
                            },
                            new WijzigingsRegel
                            {
                            Label = _chosenKlantbeeldInstelling.IsBuitenlandseInstelling ? Resources.Resources.LA034 : Resources.Resources.LA033,
                            Waarde = _chosenKlantbeeldInstelling.Id
                            },
                            new WijzigingsRegel
                            {
                            Label = Resources.Resources.LA046,
                            Waarde = instellingsSoort
                            },
                            new WijzigingsRegel
                            {
                            Waarde = string.Format(Resources.Resources.LA322, DateTimeHelper.ToAppDateFormat(einddatum!.Value.AddDays(1)))
                            }
                            },
                   SubmitAction = async () => await UpdateOpvang(
                   ((int) omgerekendeUrenPerMaand),
                   klantbeeldKind.BSN, ingangsdatum, einddatum.Value, basisschool,
                   koiChosenMonth?.GemiddeldUurtarief ?? 0)
                   };
        }

        /// <summary>
        /// Second change for a definite stop. It carries only a SubmitAction and no Regels, so the
        /// summary gets no rows from it.
        /// </summary>
        DeelWijzigingViewModel CreateDeelWijzigingViewModelForDefinitieveStop(KotKlantbeeldKindModel klantbeeldKind)
        {
            // Same month lookup as in CreateDeelWijzigingViewModelUntilDefinitieveStop.
            var selectedKooMonth =
            _chosenInstellingUitLevering?.Jaaroverzicht
                                        .Find(x => x.Maandnummer == _selectedMonth.Month.ToMonthNumber());
            // Starts the day after the contract end, for example an end of 14 March gives 15
            // March, so this change follows on from the first without overlap.
            var ingangsdatumDefinitieveStop =
            (selectedKooMonth?.EinddatumContract.GetValueOrDefault().UtcDateTime.AddDays(1))!.Value;

            // Sends zero hours from that date. The end date, school flag and rate keep
            // UpdateOpvang's defaults: null, null and 0.
            return new DeelWijzigingViewModel
                   {
                   SubmitAction =
                   async () =>
                   await UpdateOpvang(0, klantbeeldKind.BSN, ingangsdatumDefinitieveStop)
                   };
        }

        /// <summary>
        /// Change for a month the klantbeeld only partly covers. Its dates come from the deeljaren
        /// that start or end in the selected month, with the month's first and last days as
        /// fallbacks.
        /// </summary>
        DeelWijzigingViewModel CreateDeelWijzigingViewModelForPartialMonth(KotKlantbeeldKindModel klantbeeldKind)
        {
            var selectedMonthNumber = _selectedMonth.Month.ToMonthNumber();
            // Unlike the definite-stop builders, this reads Jaaroverzicht without a null check on
            // _chosenInstellingUitLevering.
            var koiChosenMonth      =
            _chosenInstellingUitLevering.Jaaroverzicht.Find(x => x.Maandnummer == selectedMonthNumber);
            // Among the deeljaren that start in the selected month, the one with the earliest
            // IngangsDatum. Only the month is compared, not the year.
            var startDeeljaar = _chosenKlantbeeldInstelling?.Deeljaren?
                                                            .Where(deeljaar =>
                                                            deeljaar.IngangsDatum.Month == selectedMonthNumber)
                                                            .OrderBy(deeljaar => deeljaar.IngangsDatum)
                                                            .FirstOrDefault();
            // Picks one deeljaar whose EindDatum falls in the selected month. As above, only the
            // month is compared.
            var eindDeeljaar  = _chosenKlantbeeldInstelling?.Deeljaren?
                                                            .Where(deeljaar =>
                                                            deeljaar.EindDatum.Month == selectedMonthNumber)
                                                            .OrderByDescending(deeljaar => deeljaar.EindDatum)
                                                            .LastOrDefault();
            // Days in the chosen month of the period year, for example 29 for February 2024.
            var daysInMonth   = DateTime.DaysInMonth(_afgenomenUrenKooPeriodeInfo.Year, selectedMonthNumber);

            // With no deeljaar starting in the month, the change starts on the first day of the
            // month.
            var startDate                    =
            startDeeljaar?.IngangsDatum ??
            new DateTime(_afgenomenUrenKooPeriodeInfo.Year, selectedMonthNumber, 1);
            // With no deeljaar ending in the month, the change ends on the last day of the month.
            var endDate                      =
            eindDeeljaar?.EindDatum ??
            new DateTime(_afgenomenUrenKooPeriodeInfo.Year, selectedMonthNumber, daysInMonth);
            var gaatNaarBasisschool          =
            KooDifferenceLogic.ConvertToGaatNaarBasisschool(_chosenKlantbeeldInstelling!.KinderopvangType);
            // Rounded up to whole hours. The same rounding is applied again for the display row
            // below.
            var afgerondeOpvangUren          =
            Math.Ceiling(koiChosenMonth!.AfgenomenOpvanguren);
            // The rounded hours are converted for the span from startDate to endDate, as in the
            // definite-stop builder.
            var omgerekendeUrenPerMaand      =
            DeeljaarCalculator.CalculateNominalHoursForMonthWithinTerm(
            GlobalAppSettings.Settings.ChosenYear,
            selectedMonthNumber, afgerondeOpvangUren, startDate, endDate);
            // Description from the klantbeeld institution. For Gastouderopvang it is replaced
            // below.
            var instellingsSoort             =
            OpvangBeschrijvingHelper.BepaalOpvangBeschrijving(_chosenKlantbeeldInstelling.InstellingSoort,
                                                              _chosenKlantbeeldInstelling.KinderopvangType);

            // For Gastouderopvang, the school flag and description follow the institution's
            // KinderopvangSoort for the month.
            if (_chosenKlantbeeldInstelling.InstellingSoort == InstellingSoort.Gastouderopvang)
            {
                gaatNaarBasisschool = KooDifferenceLogic.ConvertToGaatNaarBasisschool(koiChosenMonth.KinderopvangSoort);

                instellingsSoort =
                OpvangBeschrijvingHelper.BepaalOpvangBeschrijving(InstellingSoort.Gastouderopvang,
                                                                  koiChosenMonth.KinderopvangSoort);
            }

            // The rows show the dates, the rounded hours and the rate as a euro string.
            // SubmitAction sends the converted hours, cast to int, for startDate to endDate.
            return new DeelWijzigingViewModel
                   {
                   Regels = new List<WijzigingsRegel>
                            {
                            new WijzigingsRegel
                            {
                            Label = Resources.Resources.LA055,
                            Waarde = _chosenKlantbeeldInstelling.Naam
                            },
                            new WijzigingsRegel
                            {
                            Label = _chosenKlantbeeldInstelling.IsBuitenlandseInstelling ? Resources.Resources.LA034 : Resources.Resources.LA033,
                            Waarde = _chosenKlantbeeldInstelling.Id
                            },
                            new WijzigingsRegel
                            {
                            Label = Resources.Resources.LA046,
                            Waarde = instellingsSoort
                            },
                            new WijzigingsRegel
                            {
                            Label = Resources.Resources.LA026,
                            Waarde = DateTimeHelper.ToAppDateFormat(startDate)
                            },
                            new WijzigingsRegel
                            {
                            Label = Resources.Resources.LA028,
                            Waarde = DateTimeHelper.ToAppDateFormat(endDate)
                            },
                            new WijzigingsRegel
                            {
                            Label = Resources.Resources.LA023,
                            Waarde = Math.Ceiling(koiChosenMonth.AfgenomenOpvanguren).ToString()
                            },
                            new WijzigingsRegel
                            {
                            Label = Resources.Resources.LA316,
                            Waarde = koiChosenMonth.GemiddeldUurtarief.ToEuroString(),
                            IsLastListItem = true
                            }
                            },
                   SubmitAction =
                   async () => await UpdateOpvang(((int) omgerekendeUrenPerMaand),
                                                  klantbeeldKind.BSN, startDate, endDate, gaatNaarBasisschool,
                                                  koiChosenMonth.GemiddeldUurtarief)
                   };
        }

        /// <summary>
        /// Change covering the whole selected month, used when the klantbeeld already covers the
        /// month or has a temporary stop in it.
        /// </summary>
        DeelWijzigingViewModel CreateDeelWijzigingViewModelForFullMonth(KotKlantbeeldKindModel klantbeeldKind)
        {
            var selectedMonthNumber = _selectedMonth.Month.ToMonthNumber();
            // Month entry matched on Maandnummer. Afgenomen hours and rate are read from it.
            var koiChosenMonth      =
            _chosenInstellingUitLevering?.Jaaroverzicht.Find(x => x.Maandnummer == selectedMonthNumber);
            // Always the first day of the month, for example 1 April.
            var startDate           = new DateTime(_afgenomenUrenKooPeriodeInfo.Year,
                                                   selectedMonthNumber, 1);
            // Always the last day of the month, taken from DateTime.DaysInMonth, for example 30
            // April.
            var endDate             = new DateTime(_afgenomenUrenKooPeriodeInfo.Year,
                                                   selectedMonthNumber,
                                                   DateTime.DaysInMonth(_afgenomenUrenKooPeriodeInfo.Year, selectedMonthNumber));
            var gaatNaarBasisschool =
            KooDifferenceLogic.ConvertToGaatNaarBasisschool(_chosenKlantbeeldInstelling!.KinderopvangType);
            // Rounded up to whole hours, for example 120.4 becomes 121.
            var afgerondeOpvangUren =
            Math.Ceiling(koiChosenMonth!.AfgenomenOpvanguren);
            var instellingsSoort    =
            OpvangBeschrijvingHelper.BepaalOpvangBeschrijving(_chosenKlantbeeldInstelling.InstellingSoort,
                                                              _chosenKlantbeeldInstelling.KinderopvangType);

            // Same Gastouderopvang override as in the other builders.
            if (_chosenKlantbeeldInstelling.InstellingSoort == InstellingSoort.Gastouderopvang)
            {
                gaatNaarBasisschool = KooDifferenceLogic.ConvertToGaatNaarBasisschool(koiChosenMonth.KinderopvangSoort);

                instellingsSoort =
                OpvangBeschrijvingHelper.BepaalOpvangBeschrijving(InstellingSoort.Gastouderopvang,
                                                                  koiChosenMonth.KinderopvangSoort);
            }

            // Unlike the partial-month builder, SubmitAction sends the rounded hours unchanged,
            // because the change covers the whole month.
            return new DeelWijzigingViewModel
                   {
                   Regels = new List<WijzigingsRegel>
                            {
                            new WijzigingsRegel
                            {
                            Label = Resources.Resources.LA055,
                            Waarde = _chosenKlantbeeldInstelling.Naam
                            },
                            new WijzigingsRegel
                            {
                            Label = _chosenKlantbeeldInstelling.IsBuitenlandseInstelling ? Resources.Resources.LA034 : Resources.Resources.LA033,
                            Waarde = _chosenKlantbeeldInstelling.Id
                            },
                            new WijzigingsRegel
                            {
                            Label = Resources.Resources.LA046,
                            Waarde = instellingsSoort
                            },
                            new WijzigingsRegel
                            {
                            Label = Resources.Resources.LA026,
                            Waarde = DateTimeHelper.ToAppDateFormat(startDate)
                            },
                            new WijzigingsRegel
                            {
                            Label = Resources.Resources.LA028,
                            Waarde = DateTimeHelper.ToAppDateFormat(endDate)
                            },
                            new WijzigingsRegel
                            {
                            Label = Resources.Resources.LA023,
                            Waarde = Math.Ceiling(koiChosenMonth.AfgenomenOpvanguren).ToString()
                            },
                            new WijzigingsRegel
                            {
                            Label = Resources.Resources.LA316,
                            Waarde = koiChosenMonth.GemiddeldUurtarief.ToEuroString(),
                            IsLastListItem = true
                            }
                            },
                   SubmitAction =
                   async () => await UpdateOpvang((int) afgerondeOpvangUren,
                                                  klantbeeldKind.BSN, startDate, endDate, gaatNaarBasisschool,
                                                  koiChosenMonth.GemiddeldUurtarief)
                   };
        }

        /// <summary>
        /// Adds the chosen institution's Id to the arguments and passes everything to
        /// PoortInMapperService. It returns the HTTP status from that service without checking it
        /// here.
        /// </summary>
        async Task<HttpStatusCode> UpdateOpvang(int uren, string kindBSN, DateTime ingangsdatum, DateTime? einddatum = null,
                                                bool? gaatNaarBasisschool = null, double gemiddeldUurtarief = 0)
        {
            // Reads _chosenKlantbeeldInstelling when the submit action runs, not when the view
            // model was built.
            return await PoortInMapperService.Instance.UpdateOpvang(uren, kindBSN, ingangsdatum, einddatum,
                                                                    _chosenKlantbeeldInstelling.Id,
                                                                    gaatNaarBasisschool, gemiddeldUurtarief);
        }

        /// <summary>
        /// Cancel callback given to every page in this flow. It cancels with confirmation and
        /// returns to OpvangJaaroverzichtViewModel.
        /// </summary>
        void OnCancel()
        {
            CancelWithConfirmation<OpvangJaaroverzichtViewModel>();
        }

        /// <summary>
        /// Used only after the LA311 answer in OnUseKoiData. It returns to the same view model
        /// without asking for confirmation.
        /// </summary>
        void OnCancelInstantly()
        {
            CancelWithoutConfirmation<OpvangJaaroverzichtViewModel>();
        }
    }
}
