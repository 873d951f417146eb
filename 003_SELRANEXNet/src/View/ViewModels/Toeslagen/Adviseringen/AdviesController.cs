/*
 * Guides the user, page by page, through a month in which the hours recorded for one child and one
 * childcare institution differ between two data sources, and ends either in a conclusion page or
 * in a summary of changes to submit. Start stores the period info and difference table, looks up
 * the matching institution and child records, and returns the first page. Each page gets lambdas
 * back into this controller, so every choice arrives in an async void handler that pushes the next
 * page onto the current Xamarin.Forms navigation stack. The fields set in Start and MonthSelected
 * are read later without re-checking, so Start must run first and a month must be chosen before
 * the hour-based pages are built.
 */
using BraroNix.Analytics;
using SELRANEX.Net;
using SELRANEX.Net.Configuration;
using SELRANEX.Net.Data;
using SELRANEX.Net.Data.Entities;
using SELRANEX.Net.Data.Enums;
using SELRANEX.Net.Data.Models;
using SELRANEX.Net.Helpers;
using SELRANEX.Net.View.Pages.Toeslagen.Adviseringen;
using SELRANEX.Net.View.Pages.Toeslagen.OpvangWijzigen;
using SELRANEX.Net.View.ViewModels.Framework;
using SELRANEX.Net.View.ViewModels.Toeslagen.OpvangWijzigen;
using SELRANEX.Net.View.ViewModels.Toeslagen.OpvangWijzigen.Samenvatting;
using SELRANEX.Net.Services.Data;
using SELRANEX.Net.Services.Klantbeeld;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SELRANEX.Net.View.ViewModels.Toeslagen.Adviseringen
{
    /// <summary>
    /// One instance holds the state of one run through the flow in its fields; BaseController
    /// supplies GetCurrentPage and the two cancel helpers used below.
    /// </summary>
    public class AdviesController : BaseController
    {
        /// <summary>
        /// Difference table passed to Start; it is read only to derive _monthsWithValidDifferences.
        /// </summary>
        KooDifferenceYearTable _kooDifferenceTable;
        /// <summary>
        /// Months that KooDifferenceLogic keeps from the table; the month picker lists them, and
        /// later lookups Find the chosen entry here by matching Month.
        /// </summary>
        List<MonthlyKooDifference> _monthsWithValidDifferences;
        /// <summary>
        /// Period info from Start: ChildBsn and KooId drive every lookup, and Year is used to build
        /// the change dates.
        /// </summary>
        AfgenomenUrenKooPeriodeInfo _afgenomenUrenKooPeriodeInfo;
        /// <summary>
        /// Set in MonthSelected; the hour handlers and the builders convert its Month to a month
        /// number, so it must be set before any of them runs.
        /// </summary>
        MonthSelector _selectedMonth;
        /// <summary>
        /// Institution record from the citizen's overview; the `as` cast in Start gives null if the
        /// helper returns another type. Nearly every page and row reads its Naam, Id and type, so
        /// it must be non-null.
        /// </summary>
        KlantbeeldInstellingModel _chosenKlantbeeldInstelling;
        /// <summary>
        /// Child record matched on BSN in Start.
        /// </summary>
        KlantbeeldKindModel _klantbeeldKind;
        bool _isUnknownChosenKlantbeeldInstelling;
        /// <summary>
        /// Decides which first page Start returns.
        /// </summary>
        bool _instellingNietInKlantbeeld;
        /// <summary>
        /// Institution from the delivered care data, matched on child BSN and then on IdKoi; the ?.
        /// chain gives null if any step is missing. Its Jaaroverzicht supplies per-month hours,
        /// hourly rate, contract end and care type.
        /// </summary>
        KOInstelling _chosenInstellingUitLevering;

        /// <summary>
        /// The fields are assigned first because the lookups below read them. The page is returned,
        /// not pushed, so showing it is up to the caller.
        /// </summary>
        public async Task<Page> Start(KooDifferenceYearTable kooDifferenceYearTable, AfgenomenUrenKooPeriodeInfo afgenomenUrenKooPeriodeInfo, bool instellingNietInKlantbeeld)
        {
            _afgenomenUrenKooPeriodeInfo = afgenomenUrenKooPeriodeInfo;
            _kooDifferenceTable = kooDifferenceYearTable;
            _instellingNietInKlantbeeld = instellingNietInKlantbeeld;

            // Computed before either page is built, because the month picker and every later month
            // lookup use this list.
            _monthsWithValidDifferences = KooDifferenceLogic.GetMonthsWithValidDifferences(_kooDifferenceTable);
            // The helper is awaited here, so Start cannot return until the institution model has
            // been found or created.
            _chosenKlantbeeldInstelling = await ZoekInstellingHelper.FindOrCreateInstellingModel(_afgenomenUrenKooPeriodeInfo.KooId, _afgenomenUrenKooPeriodeInfo.ChildBsn) as KlantbeeldInstellingModel;
            // Each step uses ?., so a missing data set, child or institution leaves this field
            // null rather than throwing.
            _chosenInstellingUitLevering = AfgenomenOpvangDataService.Instance.AfgenomenOpvangGegevens?.Kinderen?.Find(x => x.Bsn.Equals(_afgenomenUrenKooPeriodeInfo.ChildBsn))?.Instellingen?.Find(x => x.IdKoi.Equals(_afgenomenUrenKooPeriodeInfo.KooId));
            // This chain has no ?., so the overview, Burger, Beschikking and Kinderen must all be
            // present; Find returns null when no child has the BSN.
            _klantbeeldKind = KlantbeeldService.Instance.Klantbeeld.Burger.Beschikking.Kinderen.Find(x => x.BSN.Equals(_afgenomenUrenKooPeriodeInfo.ChildBsn));

            // When the institution is not in the citizen's overview, the month step is skipped and
            // the user first says how the unknown institution arose.
            if (_instellingNietInKlantbeeld)
            {
                return new NewLrkSituationPage()
                {
                    BindingContext = new NewLrkSituationViewModel(
                        (SelectorEnumViewModel<NewLrkSelectorItem> selectedOption) => OnNewLrkOptionSelected(selectedOption),
                        () => OnCancel())
                };
            }
            else
            {
                // Both callbacks route back into this controller; the list passed here is the same
                // one MonthSelected searches.
                return new MonthSelectionPage()
                {
                    BindingContext = new MonthSelectionViewModel(_monthsWithValidDifferences, (MonthSelector selectedMonth) => MonthSelected(selectedMonth), () => OnCancel())
                };
            }
        }

        /// <summary>
        /// Stores the chosen month and branches on its difference entry: missing or out-of-range
        /// institution hours end the flow at a conclusion, otherwise the user picks which hours are
        /// right.
        /// </summary>
        async void MonthSelected(MonthSelector selectedMonth)
        {
            // Stored before anything else because every later handler and row builder reads it.
            _selectedMonth = selectedMonth;

            // The month comes from the picker built on this same list, so Find matches an entry; a
            // month outside the list would give null and the next line would throw.
            var chosenMonthDifference = _monthsWithValidDifferences.Find(x => x.Month == selectedMonth.Month);
            // For example, a month with IsKooHoursMissing true goes straight to the conclusion
            // with adviseCancel true, without asking which hours are correct.
            if (chosenMonthDifference.IsKooHoursMissing || chosenMonthDifference.IsKooHoursOutOfBounds)
            {
                // Uses the row set without a difference row, since no valid difference can be
                // shown for such a month.
                await GetCurrentPage().Navigation.PushAsync(new ConclusiePage()
                {
                    BindingContext = new ConclusieViewModel(
                        koiDataWithoutDifferenceForUser: CreateKoiDataWithoutDifferenceForUser(),
                        cancelAction: () => OnCancel(),
                        adviseCancel: true,
                        chosenInstellingName: _chosenKlantbeeldInstelling.Naam)
                });
            }
            else
            {
                // The chosen entry and period info are handed to the selection page; its answer
                // returns through OnCorrectHoursSelected.
                await GetCurrentPage().Navigation.PushAsync(new CorrectHoursSelectionPage()
                {
                    BindingContext = new CorrectHoursSelectionViewModel(
                        monthlyKooDifference: chosenMonthDifference,
                        afgenomenUrenKooPeriodeInfo: _afgenomenUrenKooPeriodeInfo,
                        chosenClosesHoursOption: (SelectorEnumViewModel<CorrectHoursSelectorItem> selectedOption) => OnCorrectHoursSelected(selectedOption),
                        cancelAction: () => OnCancel())
                });
            }
        }

        /// <summary>
        /// Handles the answer on the unknown-institution page: Forgotten opens the start-date page
        /// of the add-care flow, UnknownLrk opens a conclusion that does not advise cancelling. Any
        /// other option throws; because the method is async void, the invoking page cannot catch
        /// that exception.
        /// </summary>
        async void OnNewLrkOptionSelected(SelectorEnumViewModel<NewLrkSelectorItem> selectedOption)
        {
            // Matched on BSN again; passed to the start-date page as startDateForEndDate.
            var klantbeeldKind = KlantbeeldService.Instance.Klantbeeld.Burger.Beschikking.Kinderen.Find(x => x.BSN.Equals(_afgenomenUrenKooPeriodeInfo.ChildBsn));

            // Each valid case overwrites this before the event is tracked.
            var analyticsAction = string.Empty;
            Page nextPage;
            switch (selectedOption.Option)
            {
                case NewLrkSelectorItem.Forgotten:
                    nextPage = new SelectStartDatePage()
                    {
                        BindingContext = new SelectStartDateViewModel(
                            startDateForEndDate: klantbeeldKind,
                            cancelEditFlow: EditFlow.OpvangStartenVanuitAdviesFlow,
                            chosenKlantbeeldInstelling: _chosenKlantbeeldInstelling,
                            instellingUitLevering: _chosenInstellingUitLevering)
                    };
                    analyticsAction = "VergetenOpvangOpTeGevenDitWilIkAlsnogDoen";
                    break;
                case NewLrkSelectorItem.UnknownLrk:
                    nextPage = new ConclusiePage()
                    {
                        BindingContext = new ConclusieViewModel(
                            koiDataWithoutDifferenceForUser: CreateNewLrkKoiDataForUser(),
                            cancelAction: () => OnCancel(),
                            adviseCancel: false,
                            chosenInstellingName: _chosenKlantbeeldInstelling.Naam)
                    };
                    analyticsAction = "DezeOpvangKenIkNiet";
                    break;
                default:
                    throw new Exception("Invalid option for NewLrkSituationViewModel");
            };

            // The event is tracked only after the push completes, so a failed push logs nothing.
            await GetCurrentPage().Navigation.PushAsync(nextPage);
            Analytics.TrackEvent("RadioButtons", analyticsAction);
        }

        /// <summary>
        /// Handles which hours the user says are correct: citizen's hours lead to the contact
        /// question, institution's hours lead to the use-data question, and don't know ends at a
        /// conclusion that advises cancelling.
        /// </summary>
        async void OnCorrectHoursSelected(SelectorEnumViewModel<CorrectHoursSelectorItem> selectedCorrectHoursOption)
        {
            var analyticsAction = string.Empty;
            Page nextPage;

            // Read once for all three pages; it throws here if the institution model is null.
            var chosenInstellingName = _chosenKlantbeeldInstelling.Naam;
            switch (selectedCorrectHoursOption.Option)
            {
                // Citizen's hours correct: the next answer returns through OnHadContactWithKoi.
                case CorrectHoursSelectorItem.BurgerGelijk:
                    nextPage = new KlantbeeldIsCorrectPage()
                    {
                        BindingContext = new KlantbeeldIsCorrectViewModel(
                            chosenInstellingName: chosenInstellingName,
                            yesAction: (hadContactWithKoiOption) => OnHadContactWithKoi(hadContactWithKoiOption),
                            cancelAction: () => OnCancel()),
                    };
                    analyticsAction = "DeUrenVolgensDeBurgerZijnJuist";
                    break;
                // Institution's hours correct: the page shows the chosen month, and the answer
                // returns through OnUseKoiData.
                case CorrectHoursSelectorItem.OpvangGelijk:
                    nextPage = new KooIsCorrectPage()
                    {
                        BindingContext = new KooIsCorrectViewModel(
                            chosenYearMonth: _selectedMonth.Month,
                            useKoiDataAction: (useKoiDataOption) => OnUseKoiData(useKoiDataOption),
                            cancelAction: () => OnCancel()),
                    };
                    analyticsAction = "DeUrenVolgensDeOpvangZijnJuist";
                    break;
                // Unknown which is right: the full row set, including the difference, is shown.
                case CorrectHoursSelectorItem.IDontKnow:
                    nextPage = new ConclusiePage()
                    {
                        BindingContext = new ConclusieViewModel(
                            koiDataWithoutDifferenceForUser: CreateKoiDataForUser(),
                            cancelAction: () => OnCancel(),
                            adviseCancel: true,
                            chosenInstellingName: chosenInstellingName)
                    };
                    analyticsAction = "IkWeetNietWelkeUrenJuistZijn";
                    break;
                default:
                    throw new Exception("Invalid option for CorrectHoursSelectionViewModel");
            };

            await GetCurrentPage().Navigation.PushAsync(nextPage);
            Analytics.TrackEvent("RadioButtons", analyticsAction);
        }

        /// <summary>
        /// The option is identified by comparing its displayed Naam with a resource string, so the
        /// option label and resource text must match exactly. Only the second branch tracks an
        /// analytics event.
        /// </summary>
        async void OnHadContactWithKoi(SelectorItemViewModel hadContactWithKoiOption)
        {
            // This branch advises no cancel and passes an empty institution name.
            if (hadContactWithKoiOption.Naam.Equals(Resources.Resources.LA314))
            {
                await GetCurrentPage().Navigation.PushAsync(new ConclusiePage()
                {
                    BindingContext = new ConclusieViewModel(
                        koiDataWithoutDifferenceForUser: CreateKoiDataForUser(),
                        cancelAction: () => OnCancel(),
                        adviseCancel: false,
                        chosenInstellingName: "")
                });
            }
            else
            {
                // Any other answer advises cancelling and names the institution.
                await GetCurrentPage().Navigation.PushAsync(new ConclusiePage()
                {
                    BindingContext = new ConclusieViewModel(
                        koiDataWithoutDifferenceForUser: CreateKoiDataForUser(),
                        cancelAction: () => OnCancel(),
                        adviseCancel: true,
                        chosenInstellingName: _chosenKlantbeeldInstelling.Naam)
                });

                Analytics.TrackEvent("RadioButtons", "NogGeenContactGehadMetKOO");
            }
        }

        /// <summary>
        /// Uses the institution's data for the chosen month: the LA310 answer builds change blocks
        /// and opens a summary, the LA311 answer leaves the flow at once. The two checks are
        /// separate ifs, so an option matching neither does nothing.
        /// </summary>
        async void OnUseKoiData(SelectorItemViewModel useKoiDataOption)
        {
            if (useKoiDataOption.Naam.Equals(Resources.Resources.LA310))
            {
                // Its VolledigeNaam goes into the summary title and its BSN into every submit
                // action.
                var klantbeeldKind = KlantbeeldService.Instance.Klantbeeld.Burger.Beschikking.Kinderen.Find(x => x.BSN.Equals(_afgenomenUrenKooPeriodeInfo.ChildBsn));

                // Jaaroverzicht is read without ?., so the delivered institution must have been
                // found in Start.
                var isChosenMonthAfterDefinitiefStop = KooDifferenceLogic.HasDefinitieveStop(_chosenInstellingUitLevering.Jaaroverzicht, _selectedMonth.Month.ToMonthNumber());
                var isChosenKlantbeeldMonthFullMonth = KooDifferenceLogic.IsFullMonthInKlantbeeld(_selectedMonth.Month.ToMonthNumber(), _afgenomenUrenKooPeriodeInfo.Year, _chosenKlantbeeldInstelling);
                var isChosenKlantbeeldMonthTijdelijkeStop = KooDifferenceLogic.BevatKlantbeeldTijdelijkeStopVoorMaand(_selectedMonth.Month.ToMonthNumber(), _afgenomenUrenKooPeriodeInfo.Year, _chosenKlantbeeldInstelling);
                // The branches below are tested in order, so a month that has a definitive stop
                // uses the two-block path even if it is also a full or temporarily stopped month.
                List<DeelWijzigingViewModel> deelWijzigingViewModels;

                if (isChosenMonthAfterDefinitiefStop)
                {
                    // Two blocks: the care up to the contract end, then a block whose submit
                    // starts the stop on the day after that end.
                    deelWijzigingViewModels = new List<DeelWijzigingViewModel>()
                    {
                        CreateDeelWijzigingViewModelUntilDefinitieveStop(klantbeeldKind),
                        CreateDeelWijzigingViewModelForDefinitieveStop(klantbeeldKind)
                    };
                }

                else if (isChosenKlantbeeldMonthFullMonth || isChosenKlantbeeldMonthTijdelijkeStop)
                {
                    // A full month, or one with a temporary stop in the overview, is replaced by
                    // one block covering the whole month.
                    deelWijzigingViewModels = new List<DeelWijzigingViewModel>()
                    {
                        CreateDeelWijzigingViewModelForFullMonth(klantbeeldKind)
                    };
                }

                else
                {
                    // Otherwise the month is treated as partial, and the dates come from the
                    // overview's deeljaren.
                    deelWijzigingViewModels = new List<DeelWijzigingViewModel>()
                    {
                        CreateDeelWijzigingViewModelForPartialMonth(klantbeeldKind)
                    };
                }

                // Start returns the page without awaiting, and the summary calls each block's
                // SubmitAction when the user submits.
                var samenvattingController = new SamenvattingController();
                var samenvattingsPage = samenvattingController.Start(
                    titelSamenvatting: String.Format(Resources.Resources.LA149, klantbeeldKind.VolledigeNaam),
                    submitButtonTitle: Resources.Resources.LA142,
                    selectedCalendarYear: _afgenomenUrenKooPeriodeInfo.Year,
                    EditFlow.AdviserenOverKoiLeveringFlow,
                    deelWijzigingViewModels,
                    cancelAction: () => OnCancel());
                await GetCurrentPage().Navigation.PushAsync(samenvattingsPage);
            }

            // Leaves without the confirmation that OnCancel asks for.
            if (useKoiDataOption.Naam.Equals(Resources.Resources.LA311))
            {
                OnCancelInstantly();
            }
        }

        /// <summary>
        /// Builds the six conclusion rows: institution name, its Id under a foreign or domestic
        /// label, month name, the two rounded hour counts and their rounded difference; the last
        /// row is marked IsLastListItem.
        /// </summary>
        List<WijzigingsRegel> CreateKoiDataForUser()
        {
            var selectedYearMonthNumber = _selectedMonth.Month.ToMonthNumber();
            // Null if the chosen month is not in the list, and the hour rows below would then
            // throw.
            var month = _monthsWithValidDifferences.Find(x => x.Month == _selectedMonth.Month);

            // For month number 3 the nl-NL month name is "maart", which FirstCharToUpper then
            // processes.
            string dateTimeName = CultureInfo.GetCultureInfo("nl-NL").DateTimeFormat.GetMonthName(selectedYearMonthNumber).FirstCharToUpper();

            return new List<WijzigingsRegel>()
            {
                new WijzigingsRegel()
                {
                    Label = Resources.Resources.LA055,
                    Waarde = _chosenKlantbeeldInstelling.Naam
                },
                new WijzigingsRegel()
                {
                    Label = _chosenKlantbeeldInstelling.IsBuitenlandseInstelling ? Resources.Resources.LA034 : Resources.Resources.LA033,
                    Waarde = _chosenKlantbeeldInstelling.Id
                },
                new WijzigingsRegel()
                {
                    Label = Resources.Resources.LA319,
                    Waarde = dateTimeName
                },
                new WijzigingsRegel()
                {
                    Label = Resources.Resources.LA276,
                    Waarde = month.KlantbeeldRoundedHours.ToString()
                },
                new WijzigingsRegel()
                {
                    Label = Resources.Resources.LA277,
                    Waarde = month.KooRoundedHours.ToString()
                },
                new WijzigingsRegel()
                {
                    Label = Resources.Resources.LA320,
                    Waarde = month.RoundedDifference.ToString(),
                    IsLastListItem = true
                },
            };
        }

        /// <summary>
        /// Same rows as CreateKoiDataForUser without the difference row; when the institution's
        /// hours are missing, that row shows resource text LA321 instead of a number.
        /// </summary>
        List<WijzigingsRegel> CreateKoiDataWithoutDifferenceForUser()
        {
            var selectedYearMonthNumber = _selectedMonth.Month.ToMonthNumber();
            var month = _monthsWithValidDifferences.Find(x => x.Month == _selectedMonth.Month);

            string dateTimeName = CultureInfo.GetCultureInfo("nl-NL").DateTimeFormat.GetMonthName(selectedYearMonthNumber).FirstCharToUpper();

            return new List<WijzigingsRegel>()
            {
                new WijzigingsRegel()
                {
                    Label = Resources.Resources.LA055,
                    Waarde = _chosenKlantbeeldInstelling.Naam
                },
                new WijzigingsRegel()
                {
                    Label = _chosenKlantbeeldInstelling.IsBuitenlandseInstelling ? Resources.Resources.LA034 : Resources.Resources.LA033,
                    Waarde = _chosenKlantbeeldInstelling.Id
                },
                new WijzigingsRegel()
                {
                    Label = Resources.Resources.LA319,
                    Waarde = dateTimeName
                },
                new WijzigingsRegel()
                {
                    Label = Resources.Resources.LA276,
                    Waarde = month.KlantbeeldRoundedHours.ToString()
                },
                new WijzigingsRegel()
                {
                    Label = Resources.Resources.LA277,
                    Waarde = month.IsKooHoursMissing ? Resources.Resources.LA321 : month.KooRoundedHours.ToString()
                },
            };
        }

        /// <summary>
        /// Three rows for an institution with no hour comparison: name, Id, and a care description
        /// built from the institution kind and care type.
        /// </summary>
        List<WijzigingsRegel> CreateNewLrkKoiDataForUser()
        {
            return new List<WijzigingsRegel>()
            {
                new WijzigingsRegel()
                {
                    Label = Resources.Resources.LA055,
                    Waarde = _chosenKlantbeeldInstelling.Naam
                },
                new WijzigingsRegel()
                {
                    Label = _chosenKlantbeeldInstelling.IsBuitenlandseInstelling ? Resources.Resources.LA034 : Resources.Resources.LA033,
                    Waarde = _chosenKlantbeeldInstelling.Id
                },
                new WijzigingsRegel()
                {
                    Label = Resources.Resources.LA046,
                    Waarde = OpvangBeschrijvingHelper.BepaalOpvangBeschrijving(_chosenKlantbeeldInstelling.InstellingSoort, _chosenKlantbeeldInstelling.KinderopvangType)
                },
            };
        }

        /// <summary>
        /// Builds the block for the care that runs up to the contract end: it starts on the first
        /// of the chosen month, ends on the delivered contract end date, and converts the month's
        /// hours with DeeljaarCalculator. The fourth row has no label and shows the day after the
        /// end date.
        /// </summary>
        DeelWijzigingViewModel CreateDeelWijzigingViewModelUntilDefinitieveStop(KlantbeeldKindModel klantbeeldKind)
        {
            var selectedMonthNumber = _selectedMonth.Month.ToMonthNumber();
            // The month record is matched on Maandnummer; ?. only guards a null delivered
            // institution, not a missing month.
            var koiChosenMonth = _chosenInstellingUitLevering?.Jaaroverzicht.Find(x => x.Maandnummer == selectedMonthNumber);

            // For March in period year 2024 this is 1 March 2024.
            var ingangsdatum = new DateTime(_afgenomenUrenKooPeriodeInfo.Year, selectedMonthNumber, 1);
            // A contract end with no value becomes DateTimeOffset's default before UtcDateTime;
            // einddatum is null only when the month record is null, and .Value on the next line
            // then throws.
            DateTime? einddatum = koiChosenMonth?.EinddatumContract.GetValueOrDefault().UtcDateTime;
            var dagNaEinddatum = einddatum.Value.AddDays(1);
            // Derived from the institution's care type; for Gastouderopvang it is replaced below
            // by the month's delivered care type.
            var gaatNaarBasisschool = KooDifferenceLogic.ConvertToGaatNaarBasisschool(_chosenKlantbeeldInstelling.KinderopvangType);

            // Hours are rounded up, so 37.2 delivered hours become 38.
            var afgerondeOpvangUren = Math.Ceiling(koiChosenMonth.AfgenomenOpvanguren);
            // The year passed to the calculator comes from app settings, while the dates use the
            // period's Year.
            var omgerekendeUrenPerMaand = DeeljaarCalculator.CalculateNominalHoursForMonthWithinTerm(GlobalAppSettings.Settings.ChosenYear, selectedMonthNumber, afgerondeOpvangUren, ingangsdatum, einddatum.GetValueOrDefault());
            var opvangBeschrijvingVoorGekozenInstelling = OpvangBeschrijvingHelper.BepaalOpvangBeschrijving(
                    _chosenKlantbeeldInstelling.InstellingSoort, _chosenKlantbeeldInstelling.KinderopvangType);

            // For childminder care, the month's delivered KinderopvangSoort decides both the
            // school flag and the description shown.
            if (_chosenKlantbeeldInstelling.InstellingSoort == KlantbeeldInstellingSoort.Gastouderopvang)
            {
                gaatNaarBasisschool = KooDifferenceLogic.ConvertToGaatNaarBasisschool(koiChosenMonth.KinderopvangSoort);
                opvangBeschrijvingVoorGekozenInstelling = OpvangBeschrijvingHelper.BepaalOpvangBeschrijving(
                    KlantbeeldInstellingSoort.Gastouderopvang, koiChosenMonth.KinderopvangSoort);
            }

            return new DeelWijzigingViewModel()
            {
                Regels = new List<WijzigingsRegel>()
                {
                    new WijzigingsRegel()
                    {
                        Label = Resources.Resources.LA055,
                        Waarde = _chosenKlantbeeldInstelling.Naam
                    },
                    new WijzigingsRegel()
                    {
                        Label = _chosenKlantbeeldInstelling.IsBuitenlandseInstelling ? Resources.Resources.LA034 : Resources.Resources.LA033,
                        Waarde = _chosenKlantbeeldInstelling.Id
                    },
                    new WijzigingsRegel()
                    {
                        Label = Resources.Resources.LA046,
                        Waarde = opvangBeschrijvingVoorGekozenInstelling,
                    },
                    new WijzigingsRegel()
                    {
                        Waarde = String.Format(Resources.Resources.LA322, dagNaEinddatum.ToAppDateFormat()),
                    }
                },
                SubmitAction = async () =>
                {
                    // The closure captures values computed now; it runs only when the summary
                    // submits.
                    return await UpdateOpvang((int)omgerekendeUrenPerMaand, klantbeeldKind.BSN, ingangsdatum, einddatum, gaatNaarBasisschool, koiChosenMonth.GemiddeldUurtarief);
                }
            };
        }

        /// <summary>
        /// Builds a block with no rows whose submit starts a definitive stop: zero hours, no end
        /// date, no school flag and rate 0, starting the day after the contract end. For example, a
        /// contract ending on 15 March gives a stop from 16 March.
        /// </summary>
        DeelWijzigingViewModel CreateDeelWijzigingViewModelForDefinitieveStop(KlantbeeldKindModel klantbeeldKind)
        {
            var koiChosenMonth = _chosenInstellingUitLevering?.Jaaroverzicht.Find(x => x.Maandnummer == _selectedMonth.Month.ToMonthNumber());
            // Like the previous builder, this throws when the month record is missing, because
            // .Value is taken on a null.
            DateTime ingangsdatumDefinitieveStop = (koiChosenMonth?.EinddatumContract.GetValueOrDefault().UtcDateTime).Value.AddDays(1);

            return new DeelWijzigingViewModel()
            {
                SubmitAction = async () =>
                {
                    return await UpdateOpvang(0, klantbeeldKind.BSN, ingangsdatumDefinitieveStop, null, null, 0);
                }
            };
        }


        /// <summary>
        /// Builds the block for a month covered only in part: start and end dates come from
        /// deeljaren of the institution that begin or end in the chosen month, falling back to the
        /// month's first and last day. Delivered hours are rounded up and converted over that term
        /// before submitting.
        /// </summary>
        DeelWijzigingViewModel CreateDeelWijzigingViewModelForPartialMonth(KlantbeeldKindModel klantbeeldKind)
        {
            var selectedMonthNumber = _selectedMonth.Month.ToMonthNumber();
            // Read without ?., so the delivered institution must be present.
            var koiChosenMonth = _chosenInstellingUitLevering.Jaaroverzicht.Find(x => x.Maandnummer == selectedMonthNumber);
            var yearOfChosenMonth = _afgenomenUrenKooPeriodeInfo.Year;

            // If several deeljaren start in the month, the earliest IngangsDatum is used.
            var deeljaarStartingInMonth = _chosenKlantbeeldInstelling?.Deeljaren?
                .Where(deeljaar => deeljaar.IngangsDatum.Month == selectedMonthNumber)
                ?.OrderBy(deeljaar => deeljaar.IngangsDatum)?.FirstOrDefault();
            var deeljaarEndingInMonth = _chosenKlantbeeldInstelling?.Deeljaren?.Where(deeljaar => deeljaar.EindDatum.Month == selectedMonthNumber)
                ?.OrderByDescending(deeljaar => deeljaar.EindDatum)?.LastOrDefault();
            // For example, February 2024 has 29 days, so without a deeljaar ending in the month
            // the end date is 29 February 2024.
            var numberOfDaysInMonth = DateTime.DaysInMonth(yearOfChosenMonth, selectedMonthNumber);

            // June with a deeljaar starting on 10 June gives 10 June; with none, 1 June of the
            // period year.
            var klantbeeldInstellingStartDate = deeljaarStartingInMonth == null ? new DateTime(yearOfChosenMonth, selectedMonthNumber, 1) : deeljaarStartingInMonth.IngangsDatum;
            var klantbeeldInstellingEndDate = deeljaarEndingInMonth == null ? new DateTime(yearOfChosenMonth, selectedMonthNumber, numberOfDaysInMonth) : deeljaarEndingInMonth.EindDatum;
            var gaatNaarBasisschool = KooDifferenceLogic.ConvertToGaatNaarBasisschool(_chosenKlantbeeldInstelling.KinderopvangType);

            var chosenInstellingTotalHours = Math.Ceiling(koiChosenMonth.AfgenomenOpvanguren);
            // The converted hours are what is submitted, while the hours row below shows the
            // unconverted rounded-up figure.
            var omgerekendeUrenPerMaand = DeeljaarCalculator.CalculateNominalHoursForMonthWithinTerm(GlobalAppSettings.Settings.ChosenYear, selectedMonthNumber, chosenInstellingTotalHours, klantbeeldInstellingStartDate, klantbeeldInstellingEndDate);
            var opvangBeschrijvingVoorGekozenInstelling = OpvangBeschrijvingHelper.BepaalOpvangBeschrijving(
                    _chosenKlantbeeldInstelling.InstellingSoort, _chosenKlantbeeldInstelling.KinderopvangType);

            // Same childminder override as in the other builders: the month's delivered care type
            // wins.
            if (_chosenKlantbeeldInstelling.InstellingSoort == KlantbeeldInstellingSoort.Gastouderopvang)
            {
                gaatNaarBasisschool = KooDifferenceLogic.ConvertToGaatNaarBasisschool(koiChosenMonth.KinderopvangSoort);
                opvangBeschrijvingVoorGekozenInstelling = OpvangBeschrijvingHelper.BepaalOpvangBeschrijving(
                    KlantbeeldInstellingSoort.Gastouderopvang, koiChosenMonth.KinderopvangSoort);
            }

            // Rows show name, Id, description, start, end, rounded hours and the rate; "N2"
            // formats with two decimals in the current culture, so 7.456 shows as 7.46 or 7,46.
            return new DeelWijzigingViewModel()
            {
                Regels = new List<WijzigingsRegel>()
                {
                    new WijzigingsRegel()
                    {
                        Label = Resources.Resources.LA055,
                        Waarde = _chosenKlantbeeldInstelling.Naam
                    },
                    new WijzigingsRegel()
                    {
                        Label = _chosenKlantbeeldInstelling.IsBuitenlandseInstelling ? Resources.Resources.LA034 : Resources.Resources.LA033,
                        Waarde = _chosenKlantbeeldInstelling.Id
                    },
                    new WijzigingsRegel()
                    {
                        Label = Resources.Resources.LA046,
                        Waarde = opvangBeschrijvingVoorGekozenInstelling
                    },
                    new WijzigingsRegel()
                    {
                        Label = Resources.Resources.LA026,
                        Waarde = klantbeeldInstellingStartDate.ToAppDateFormat()
                    },
                    new WijzigingsRegel()
                    {
                        Label = Resources.Resources.LA028,
                        Waarde = klantbeeldInstellingEndDate.ToAppDateFormat()
                    },
                    new WijzigingsRegel()
                    {
                        Label = Resources.Resources.LA023,
                        Waarde = Math.Ceiling(koiChosenMonth.AfgenomenOpvanguren).ToString()
                    },
                    new WijzigingsRegel()
                    {
                        Label = Resources.Resources.LA316,
                        Waarde = $"€ {koiChosenMonth.GemiddeldUurtarief.ToString("N2")}",
                        IsLastListItem = true
                    }
                },
                SubmitAction = async () =>
                {
                    // The cast to int drops nothing for whole values, such as those Math.Ceiling
                    // returns.
                    return await UpdateOpvang((int)omgerekendeUrenPerMaand, klantbeeldKind.BSN, klantbeeldInstellingStartDate, klantbeeldInstellingEndDate, gaatNaarBasisschool, koiChosenMonth.GemiddeldUurtarief);
                }
            };
        }

        /// <summary>
        /// Builds the block for a whole month: the first to the last day of the chosen month in the
        /// period year, with the rounded-up delivered hours submitted as they are, without
        /// DeeljaarCalculator conversion.
        /// </summary>
        DeelWijzigingViewModel CreateDeelWijzigingViewModelForFullMonth(KlantbeeldKindModel klantbeeldKind)
        {
            var selectedMonthNumber = _selectedMonth.Month.ToMonthNumber();
            var koiChosenMonth = _chosenInstellingUitLevering?.Jaaroverzicht.Find(x => x.Maandnummer == selectedMonthNumber);

            var ingangsdatum = new DateTime(_afgenomenUrenKooPeriodeInfo.Year, selectedMonthNumber, 1);
            // For April 2024 this gives 30 April 2024, so the block covers 1 to 30 April.
            var einddatum = new DateTime(_afgenomenUrenKooPeriodeInfo.Year, selectedMonthNumber, DateTime.DaysInMonth(_afgenomenUrenKooPeriodeInfo.Year, selectedMonthNumber));
            var gaatNaarBasisschool = KooDifferenceLogic.ConvertToGaatNaarBasisschool(_chosenKlantbeeldInstelling.KinderopvangType);

            // Throws if the month record is missing, since ?. above only guards the institution.
            var afgerondeOpvangUren = Math.Ceiling(koiChosenMonth.AfgenomenOpvanguren);
            var opvangBeschrijvingVoorGekozenInstelling = OpvangBeschrijvingHelper.BepaalOpvangBeschrijving(
                    _chosenKlantbeeldInstelling.InstellingSoort, _chosenKlantbeeldInstelling.KinderopvangType);

            // Childminder care takes its school flag and description from the month's delivered
            // care type.
            if (_chosenKlantbeeldInstelling.InstellingSoort == KlantbeeldInstellingSoort.Gastouderopvang)
            {
                gaatNaarBasisschool = KooDifferenceLogic.ConvertToGaatNaarBasisschool(koiChosenMonth.KinderopvangSoort);
                opvangBeschrijvingVoorGekozenInstelling = OpvangBeschrijvingHelper.BepaalOpvangBeschrijving(
                    KlantbeeldInstellingSoort.Gastouderopvang, koiChosenMonth.KinderopvangSoort);
            }

            return new DeelWijzigingViewModel()
            {
                Regels = new List<WijzigingsRegel>()
                {
                    new WijzigingsRegel()
                    {
                        Label = Resources.Resources.LA055,
                        Waarde = _chosenKlantbeeldInstelling.Naam
                    },
                    new WijzigingsRegel()
                    {
                        Label = _chosenKlantbeeldInstelling.IsBuitenlandseInstelling ? Resources.Resources.LA034 : Resources.Resources.LA033,
                        Waarde = _chosenKlantbeeldInstelling.Id
                    },
                    new WijzigingsRegel()
                    {
                        Label = Resources.Resources.LA046,
                        Waarde = opvangBeschrijvingVoorGekozenInstelling
                    },
                    new WijzigingsRegel()
                    {
                        Label = Resources.Resources.LA026,
                        Waarde = ingangsdatum.ToAppDateFormat()
                    },
                    new WijzigingsRegel()
                    {
                        Label = Resources.Resources.LA028,
                        Waarde = einddatum.ToAppDateFormat()
                    },
                    new WijzigingsRegel()
                    {
                        Label = Resources.Resources.LA023,
                        Waarde = Math.Ceiling(koiChosenMonth.AfgenomenOpvanguren).ToString()
                    },
                    new WijzigingsRegel()
                    {
                        Label = Resources.Resources.LA316,
                        Waarde = $"€ {koiChosenMonth.GemiddeldUurtarief.ToString("N2")}",
                        IsLastListItem = true
                    }
                },
                SubmitAction = async () =>
                {
                    // Whole-month submits send the rounded hours directly, unlike the partial and
                    // until-stop blocks.
                    return await UpdateOpvang((int)afgerondeOpvangUren, klantbeeldKind.BSN, ingangsdatum, einddatum, gaatNaarBasisschool, koiChosenMonth.GemiddeldUurtarief);
                }
            };
        }

        /// <summary>
        /// Adds the chosen institution's Id to the change and forwards it; the status code goes
        /// back to the summary that ran the submit action.
        /// </summary>
        async Task<HttpStatusCode> UpdateOpvang(int uren, string kindBSN, DateTime ingangsdatum, DateTime? einddatum, bool? gaatNaarBasisschool, double gemiddeldUurtarief)
        {
            var response = await PoortInMapperService.Instance.UpdateOpvang(uren, kindBSN, ingangsdatum, einddatum, _chosenKlantbeeldInstelling.Id, gaatNaarBasisschool, gemiddeldUurtarief);
            return response;
        }

        /// <summary>
        /// The cancel path handed to every page in this flow; it asks for confirmation and passes
        /// OpvangJaaroverzichtViewModel as the type argument.
        /// </summary>
        void OnCancel()
        {
            CancelWithConfirmation<OpvangJaaroverzichtViewModel>();
        }

        /// <summary>
        /// Used only when the user declines the institution data in OnUseKoiData; it passes the
        /// same type argument but asks nothing.
        /// </summary>
        void OnCancelInstantly()
        {
            CancelWithoutConfirmation<OpvangJaaroverzichtViewModel>();
        }
    }
}
