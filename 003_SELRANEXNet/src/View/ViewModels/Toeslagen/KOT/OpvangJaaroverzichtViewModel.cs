/*
 * Builds the yearly overview of one child's care hours at one care provider, identified by the
 * AfgenomenUrenKooPeriodeInfo passed in. RefreshData drives each load:
 * LoadDataForAfgenomenUrenKooPeriodeInfo fills the model properties from KotKlantbeeldService,
 * AfgenomenOpvangDataService and, if needed, ZoekInstellingHelper. ConvertModelsToVM then turns
 * those properties into a single KoiSchemaViewModel of five swimlanes, with a
 * KooDifferenceYearTable that compares the two sources month by month. Tap commands open popups
 * for a deeljaar, a month's hours or the provider, and WhatToDoCommand starts the advice flow from
 * the same difference table. Loading must finish before the commands are useful, because they read
 * the properties that the load sets.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using BraroNix.Analytics;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using SELRANEX.Net.Configuration;
using SELRANEX.Net.Data.Enums;
using SELRANEX.Net.Data.Models.Toeslagen;
using SELRANEX.Net.Helpers;
using SELRANEX.Net.Resources;
using SELRANEX.Net.Services;
using SELRANEX.Net.Services.Data;
using SELRANEX.Net.Services.Klantbeeld;
using SELRANEX.Net.View.Controls.Views;
using SELRANEX.Net.View.Pages;
using SELRANEX.Net.View.Pages.Framework;
using SELRANEX.Net.View.Pages.Toeslagen.KOT.Adviseringen;
using SELRANEX.Net.View.ViewModels.Framework;
using SELRANEX.Net.View.ViewModels.Toeslagen.KOT.Adviseringen;

namespace SELRANEX.Net.View.ViewModels.Toeslagen.KOT {
    public class OpvangJaaroverzichtViewModel : AbstractViewModel {
        /// <summary>
        /// Shown in the expected-hours lane in place of a number when a month's KOO hours are
        /// missing.
        /// </summary>
        private const string IsKooHoursMissingText = "?";
        /// <summary>
        /// Resolved once in the constructor from ServiceContainer and used when the view appears
        /// and after each refresh.
        /// </summary>
        private readonly IPilotFeedbackService _pilotFeedbackService;
        /// <summary>
        /// Bound list for the schema view; ConvertModelsToVM clears it and adds only the current
        /// Schema, so it holds at most one entry.
        /// </summary>
        public ObservableCollection<KoiSchemaViewModel> KoiSchemas { get; } = new ObservableCollection<KoiSchemaViewModel>();

        /// <summary>
        /// No navigation argument is passed to the base; the info is kept as the key for every
        /// later lookup (year, child BSN, KooId).
        /// </summary>
        public OpvangJaaroverzichtViewModel(AfgenomenUrenKooPeriodeInfo info) : base(null) {
            AfgenomenUrenKooPeriodeInfo = info;
            _pilotFeedbackService = ServiceContainer.Resolve<IPilotFeedbackService>();
        }

        private AfgenomenUrenKooPeriodeInfo _afgenomenUrenKooPeriodeInfo;

        public AfgenomenUrenKooPeriodeInfo AfgenomenUrenKooPeriodeInfo {
            get => _afgenomenUrenKooPeriodeInfo;
            private set {
                // Like the other setters here, this returns early on an equal value so that
                // bindings are only notified of real changes.
                if (Equals(_afgenomenUrenKooPeriodeInfo, value)) {
                    return;
                }

                _afgenomenUrenKooPeriodeInfo = value;
                OnPropertyChanged(nameof(AfgenomenUrenKooPeriodeInfo));
            }
        }

        private KotKlantbeeldInstellingModel _klantbeeldInstelling;

        public KotKlantbeeldInstellingModel KlantbeeldInstelling {
            get => _klantbeeldInstelling;
            private set {
                if (Equals(_klantbeeldInstelling, value)) {
                    return;
                }

                _klantbeeldInstelling = value;
                OnPropertyChanged(nameof(KlantbeeldInstelling));
            }
        }

        private KotKlantbeeldInstellingModel _instellingNietInKlantbeeld;

        public KotKlantbeeldInstellingModel InstellingNietInKlantbeeld {
            get => _instellingNietInKlantbeeld;
            private set {
                if (Equals(_instellingNietInKlantbeeld, value)) {
                    return;
                }

                _instellingNietInKlantbeeld = value;
                OnPropertyChanged(nameof(InstellingNietInKlantbeeld));
            }
        }

        private KotKlantbeeldInstellingModel _onbekendeOpvang;

        public KotKlantbeeldInstellingModel OnbekendeOpvang {
            get => _onbekendeOpvang;
            private set {
                if (Equals(_onbekendeOpvang, value)) {
                    return;
                }

                _onbekendeOpvang = value;
                OnPropertyChanged(nameof(OnbekendeOpvang));
            }
        }

        private KotKlantbeeldKindModel _klantbeeldKind;

        public KotKlantbeeldKindModel KlantbeeldKind {
            get => _klantbeeldKind;
            private set {
                if (Equals(_klantbeeldKind, value)) {
                    return;
                }

                _klantbeeldKind = value;
                OnPropertyChanged(nameof(KlantbeeldKind));
            }
        }

        /// <summary>
        /// Child entry from the received care data, matched by BSN against the requested child.
        /// </summary>
        private Kind _afgenomenOpvanggegevensKindModel;

        public Kind AfgenomenOpvanggegevensKindModel {
            get => _afgenomenOpvanggegevensKindModel;
            private set {
                if (Equals(_afgenomenOpvanggegevensKindModel, value)) {
                    return;
                }

                _afgenomenOpvanggegevensKindModel = value;
                OnPropertyChanged(nameof(AfgenomenOpvanggegevensKindModel));
            }
        }

        private KOInstelling _afgenomenOpvanggevensInstellingModel;

        /// <summary>
        /// Unlike most properties here, this setter is public; KoiTappedCommand and
        /// ConvertModelsToVM both fall back on it when the provider is not in the klantbeeld.
        /// </summary>
        public KOInstelling AfgenomenOpvanggevensInstellingModel {
            get => _afgenomenOpvanggevensInstellingModel;
            set {
                if (Equals(_afgenomenOpvanggevensInstellingModel, value)) {
                    return;
                }

                _afgenomenOpvanggevensInstellingModel = value;
                OnPropertyChanged(nameof(AfgenomenOpvanggevensInstellingModel));
            }
        }

        private AfgenomenOpvangGegevensModel _afgenomenOpvanggegevens;

        public AfgenomenOpvangGegevensModel AfgenomenOpvanggegevens {
            get => _afgenomenOpvanggegevens;
            private set {
                if (Equals(_afgenomenOpvanggegevens, value)) {
                    return;
                }

                _afgenomenOpvanggegevens = value;
                OnPropertyChanged(nameof(AfgenomenOpvanggegevens));
            }
        }

        private KotKlantbeeldModel _klantbeeldModel;

        public KotKlantbeeldModel KlantbeeldModel {
            get => _klantbeeldModel;
            private set {
                if (Equals(_klantbeeldModel, value)) {
                    return;
                }

                _klantbeeldModel = value;
                OnPropertyChanged(nameof(KlantbeeldModel));
            }
        }

        private KoiSchemaViewModel _schema;
        /// <summary>
        /// Rebuilt from scratch by each ConvertModelsToVM call, and read by the popups for the
        /// provider name.
        /// </summary>
        public KoiSchemaViewModel Schema {
            get => _schema;
            set {
                if (Equals(_schema, value)) {
                    return;
                }

                _schema = value;
                OnPropertyChanged(nameof(Schema));
            }
        }
        /// <summary>
        /// Month-by-month comparison built in ConvertModelsToVM; it drives the lower three
        /// swimlanes, the what-to-do button and the advice flow.
        /// </summary>
        private KooDifferenceYearTable _kooDifferenceTable;
        public KooDifferenceYearTable KooDifferenceTable {
            get => _kooDifferenceTable;
            private set {
                if (Equals(_kooDifferenceTable, value)) {
                    return;
                }

                _kooDifferenceTable = value;
                OnPropertyChanged(nameof(KooDifferenceTable));
            }
        }

        private string _infoText;
        public string InfoText {
            get => _infoText;
            set {
                if (string.Equals(_infoText, value, StringComparison.Ordinal)) {
                    return;
                }

                _infoText = value;
                // ShowInfoText is computed from InfoText, so it has to be notified along with it
                // or its binding would keep the old visibility.
                OnPropertyChanged(nameof(ShowInfoText));
                OnPropertyChanged(nameof(InfoText));
            }
        }

        private string _latestUpdateText;
        public string LatestUpdateText {
            get => _latestUpdateText;
            set {
                if (string.Equals(_latestUpdateText, value, StringComparison.Ordinal)) {
                    return;
                }

                _latestUpdateText = value;
                OnPropertyChanged(nameof(LatestUpdateText));
            }
        }

        /// <summary>
        /// A fixed value with no setter, so bindings to it always see true.
        /// </summary>
        public bool HasWijzigenCommand { get; } = true;

        private bool _isLoading;
        public bool IsLoading {
            get => _isLoading;
            set {
                if (_isLoading == value) {
                    return;
                }
                _isLoading = value;
                OnPropertyChanged(nameof(IsLoading));
            }
        }

        private bool _isInitialized;
        /// <summary>
        /// Set after the first refresh whether it succeeded or not, so the view can leave its
        /// initial state even after an error.
        /// </summary>
        public bool IsInitialized {
            get => _isInitialized;
            set {
                if (_isInitialized == value) {
                    return;
                }
                _isInitialized = value;
                OnPropertyChanged(nameof(IsInitialized));
            }
        }

        /// <summary>
        /// True for any non-empty text; both null and empty hide the info text.
        /// </summary>
        public bool ShowInfoText => !string.IsNullOrEmpty(InfoText);

        private bool _showWhatToDoButton;
        public bool ShowWhatToDoButton {
            get => _showWhatToDoButton;
            set {
                if (_showWhatToDoButton == value) {
                    return;
                }
                _showWhatToDoButton = value;
                OnPropertyChanged(nameof(ShowWhatToDoButton));
            }
        }

        private string _naamKind;
        public string NaamKind {
            get => _naamKind;
            set {
                if (string.Equals(_naamKind, value, StringComparison.Ordinal)) {
                    return;
                }

                _naamKind = value;
                OnPropertyChanged(nameof(NaamKind));
            }
        }

        private string _pageTitle;
        public string PageTitle {
            get => _pageTitle;
            set {
                if (string.Equals(_pageTitle, value, StringComparison.Ordinal)) {
                    return;
                }

                _pageTitle = value;
                OnPropertyChanged(nameof(PageTitle));
            }
        }

        public ICommand EntryTappedCommand {
            get {
                // The getter builds a new Command on every read. Taps on entries that are not
                // clickable are ignored.
                return new Command<SchemaViewEntryTappedParameter>(async deeljaarEntry => {
                    if (deeljaarEntry.IsClickable) {
                        await GetAndShowDeeljaarDetails(deeljaarEntry);
                    }
                });
            }
        }

        public ICommand KOOHoursEntryTappedCommand {
            get {
                // Every tapped entry is forwarded; ShowKooHoursInfoPopup expects the entry's
                // Parameter to be a MonthlyKooDifference, which only ranges in the expected-hours
                // lane carry.
                return new Command<SchemaViewEntryTappedParameter>(async monthlyData => {
                    await ShowKooHoursInfoPopup(monthlyData);
                });
            }
        }

        /// <summary>
        /// Picks the first provider source that is set: the klantbeeld provider, then the one found
        /// by lookup, and last a placeholder built from the care data with the LA302 name and its
        /// IdKoi. If none is set, the tap does nothing.
        /// </summary>
        public ICommand KoiTappedCommand => new Command(async () => {
            if (KlantbeeldInstelling != null) {
                await ShowLRKInfoPopup(KlantbeeldInstelling);
            } else if (InstellingNietInKlantbeeld != null) {
                await ShowLRKInfoPopup(InstellingNietInKlantbeeld);
            } else if (AfgenomenOpvanggevensInstellingModel != null) {
                OnbekendeOpvang = new KotKlantbeeldInstellingModel {
                    Naam = Resources.Resources.LA302,
                    Id = AfgenomenOpvanggevensInstellingModel.IdKoi
                };
                // The true flag makes the popup show only the LA033 label and the Id, because the
                // placeholder has no address or type data.
                await ShowLRKInfoPopup(OnbekendeOpvang, true);
            }
        });

        public ICommand WhatToDoCommand => new Command(async () => {
            await NavigateToWhatToDo();
        });

        public ICommand RefreshCommand => new Command(async () => {
            await RefreshData();
        });

        /// <summary>
        /// Data is loaded before base.OnAppearing runs. Exceptions from the load are caught inside
        /// RefreshData, so they do not escape this async void method.
        /// </summary>
        public override async void OnAppearing() {
            _pilotFeedbackService.RegisterShowingToeslagenView();
            await RefreshData();
            base.OnAppearing();
            AskFeedbackIfNeededAsync();
        }

        /// <summary>
        /// Fire-and-forget wrapper so that OnAppearing can start the feedback check without
        /// awaiting it.
        /// </summary>
        private async void AskFeedbackIfNeededAsync() {
            await _pilotFeedbackService.AskFeedbackIfNeededAsync(Navigation);
        }

        private async Task RefreshData() {
            // Any exception from loading, converting or the feedback check ends up in the catch,
            // where it is tracked and reported with a popup that also closes this page.
            IsLoading = true;
            try {
                await LoadDataForAfgenomenUrenKooPeriodeInfo();
                ConvertModelsToVM();
                await _pilotFeedbackService.AskFeedbackIfNeededAsync(Navigation);
            } catch (Exception e) {
                Analytics.TrackHandledException(e, new Dictionary<string, string>
                {
                    {"Method", "HandleExceptionWithMessage"},
                    {"ErrorMessage", e.Message ?? ""},
                    {"Stacktrace", e.StackTrace ?? ""},
                    {"InnerException", $"{e.InnerException}"},
                    {"InnerException StackTrace", e.InnerException?.StackTrace ?? ""}
                });
                await ShowGenericErrorMessage();
            }

            // These run after both the success path and the catch path, so the loading state is
            // always cleared.
            IsLoading = false;
            IsInitialized = true;
        }

        public async Task ShowGenericErrorMessage() {
            // Closing this popup first pops every open popup and then closes the current page
            // through NavigationHelper, so the user leaves the overview after an error.
            var viewModel = new GenericPopupViewModel {
                CloseButtonText = Resources.Resources.KN010,
                Text = Resources.Resources.FO023,
                CloseCommand = new Command(async () => {
                    await PopupNavigation.Instance.PopAllAsync();
                    await NavigationHelper.CloseAsync();
                }),
                Title = Resources.Resources.PI017
            };
            var hintfeedback = new GenericPopupPage(viewModel);
            await PopupNavigation.Instance.PushAsync(hintfeedback);
        }

        private async Task LoadDataForAfgenomenUrenKooPeriodeInfo() {
            try {
                // The service caches or refreshes the klantbeeld for the year, and its
                // KotKlantbeeld property is read right after the await.
                await KotKlantbeeldService.Instance.GetOrRefreshKlantbeeldForYear(AfgenomenUrenKooPeriodeInfo.Year);
                KlantbeeldModel = KotKlantbeeldService.Instance.KotKlantbeeld;
                // FirstOrDefault gives null when no child has the requested BSN; the
                // null-conditional reads below then leave the provider and the name null, and
                // string.Format turns a null name into an empty string in the title.
                KlantbeeldKind = KlantbeeldModel.Burger.Beschikking.Kinderen.FirstOrDefault(x => x.BSN.Equals(AfgenomenUrenKooPeriodeInfo.ChildBsn));
                KlantbeeldInstelling = KlantbeeldKind?.Instellingen.FirstOrDefault(x => x.Id.Equals(AfgenomenUrenKooPeriodeInfo.KooId));
                NaamKind = KlantbeeldKind?.VolledigeNaam;
                PageTitle = string.Format(Resources.Resources.LA022, NaamKind);

                // The received care data is fetched for the same year as the klantbeeld. It can be
                // null, and the block below skips the child, provider and update-text steps in
                // that case.
                AfgenomenOpvanggegevens = await AfgenomenOpvangDataService.Instance.GetAfgenomenOpvangAsync(AfgenomenUrenKooPeriodeInfo.Year);

                if (AfgenomenOpvanggegevens != null) {
                    AfgenomenOpvanggegevensKindModel = AfgenomenOpvanggegevens.Kinderen.FirstOrDefault(x =>
                        x.Bsn.Equals(AfgenomenUrenKooPeriodeInfo.ChildBsn));

                    if (AfgenomenOpvanggegevensKindModel != null) {
                        // Instellingen may be null, so the null-conditional leaves the provider
                        // model null instead of throwing.
                        AfgenomenOpvanggevensInstellingModel = AfgenomenOpvanggegevensKindModel.Instellingen?.FirstOrDefault(x =>
                            x.IdKoi.Equals(AfgenomenUrenKooPeriodeInfo.KooId));
                    }

                    // Month names always use the nl-NL culture, whatever the device culture.
                    // GetMonthName accepts 1 to 13, and a value outside that range throws, which
                    // the general catch below records.
                    String monthName = CultureInfo.GetCultureInfo("nl-NL").DateTimeFormat.GetMonthName(AfgenomenOpvanggegevens.LaatstOntvangenMaandnummer);
                    LatestUpdateText = string.Format(Resources.Resources.LA297, monthName);
                }

                // The provider is looked up separately only when the klantbeeld does not list it
                // but the care data does; the result feeds InstellingNietInKlantbeeld and the flag
                // passed to the advice flow.
                if (KlantbeeldInstelling == null && AfgenomenOpvanggevensInstellingModel != null) {
                    InstellingNietInKlantbeeld = await ZoekInstellingHelper.ZoekInstelling(AfgenomenOpvanggevensInstellingModel.IdKoi);
                }
                // Marks the data as read up to the last received month number for this child,
                // provider and year, after all loading steps have run.
                AfgenomenOpvangService.Instance.MarkAfgenomenOpvangAsRead(AfgenomenUrenKooPeriodeInfo.ChildBsn,
                    AfgenomenUrenKooPeriodeInfo.KooId, AfgenomenUrenKooPeriodeInfo.Year,
                    AfgenomenOpvanggegevens.LaatstOntvangenMaandnummer);
            } catch (KlantbeeldException e) {
                ((App) global::Xamarin.Forms.Application.Current).BusinessLayer.HandleKlantbeeldException(e);
            } catch (Exception e) {
                Analytics.TrackHandledException(e, new Dictionary<string, string>
                {
                    {"Method", "FillData"},
                    {"ExceptionMessage", e.Message ?? ""},
                    {"StackTrace", e.StackTrace ?? ""},
                    {"InnerException", $"{e.InnerException}"},
                    {"InnerException StackTrace", e.InnerException?.StackTrace ?? ""}
                });
            }
        }

        private void ConvertModelsToVM() {

            // The month ranges below use the globally chosen year, not the year from
            // AfgenomenUrenKooPeriodeInfo.
            var chosenYear = GlobalAppSettings.Settings.ChosenYear;
            // The properties are copied to locals once so that every branch below works on the
            // same values.
            var klantbeeldInstelling = KlantbeeldInstelling;
            var instellingNietInKlantbeeld = InstellingNietInKlantbeeld;
            var instellingInOpvanggegevens = AfgenomenOpvanggevensInstellingModel;
            var afgenomenOpvanggegevens = AfgenomenOpvanggegevens;

            // The five swimlanes are added in a fixed order: the klantbeeld hours and hourly rate
            // first, then the taken hours, the expected hours and the difference, which is the
            // order the view shows them.
            Schema = new KoiSchemaViewModel();

            var urenSwimlane = new SwimlaneViewModel {
                Title = Resources.Resources.LA296
            };
            Schema.Swimlanes.Add(urenSwimlane);

            var uurtariefSwimlane = new SwimlaneViewModel {
                Title = Resources.Resources.LA024
            };
            Schema.Swimlanes.Add(uurtariefSwimlane);

            var afgenomenUren = new SwimlaneViewModel {
                Title = Resources.Resources.LA276
            };
            Schema.Swimlanes.Add(afgenomenUren);

            var verwachteUren = new SwimlaneViewModel {
                Title = Resources.Resources.LA277
            };
            Schema.Swimlanes.Add(verwachteUren);

            var sameLineHeader = new SwimlaneViewModel {
                Title = Resources.Resources.LA278,
                FontFamily = Fonts.FontBold
            };
            Schema.Swimlanes.Add(sameLineHeader);

            Dictionary<Month, double> klantbeeldHoursInMonths;
            // Only a provider from the klantbeeld has deeljaren; without one, the first two lanes
            // stay empty.
            if (klantbeeldInstelling != null) {

                // The label before the Id depends on IsBuitenlandseInstelling: LA034 for a foreign
                // provider, LA033 otherwise.
                var lrkEnLand = klantbeeldInstelling.IsBuitenlandseInstelling
                    ? Resources.Resources.LA034 + ": " + klantbeeldInstelling.Id
                    : Resources.Resources.LA033 + ": " + klantbeeldInstelling.Id;

                Schema.Naam = klantbeeldInstelling.Naam;
                Schema.Lrk = lrkEnLand;

                foreach (var deeljaar in klantbeeldInstelling.Deeljaren) {
                    // Capping is shown only when there is a capping text and the hours or the rate
                    // exceed their capped values. For example, with the text present, AantalUren
                    // 150 and AantalUrenAfgetopt 140, the range is marked capped.
                    var hasAftopping = deeljaar.Aftoppingstekst != null && (deeljaar.AantalUren > deeljaar.AantalUrenAfgetopt || deeljaar.Uurtarief > deeljaar.UurtariefAfgetopt);
                    // The screen-reader text is only attached to the hours lane; the rate lane
                    // below has none.
                    string deeljaarA11y = $"van {deeljaar.IngangsDatum.ToShortDateString()} tot en met {deeljaar.EindDatum.ToShortDateString()} is het aantal uren opvang {deeljaar.AantalUren} bij {klantbeeldInstelling.Naam} met LRK {klantbeeldInstelling.Id} voor een uurtarief van {deeljaar.Uurtarief} euro";
                    urenSwimlane.Ranges.Add(new SwimlaneRangeViewModel {
                        StartDate = deeljaar.IngangsDatum,
                        EndDate = deeljaar.EindDatum,
                        Value = deeljaar.AantalUren.ToString(),
                        Parameter = deeljaar,
                        IsAfgetopt = hasAftopping,
                        A11yText = deeljaarA11y,
                        IsClickableDeeljaar = true
                    });
                    uurtariefSwimlane.Ranges.Add(new SwimlaneRangeViewModel {
                        StartDate = deeljaar.IngangsDatum,
                        EndDate = deeljaar.EindDatum,
                        Value = deeljaar.Uurtarief.ToString("N", CultureInfo.CurrentCulture),
                        Parameter = deeljaar,
                        IsAfgetopt = hasAftopping,
                        IsClickableDeeljaar = true
                    });
                }
            }

            // Without a klantbeeld provider, a looked-up provider shows its raw Id without a
            // label; with neither, the LA302 name and an icon are shown.
            if (klantbeeldInstelling == null && instellingNietInKlantbeeld != null) {
                Schema.Naam = instellingNietInKlantbeeld.Naam;
                Schema.Lrk = instellingNietInKlantbeeld.Id;
            }
            else if (klantbeeldInstelling == null && instellingNietInKlantbeeld == null) {
                Schema.Naam = Resources.Resources.LA302;
                Schema.ShowIcon = true;
            }

            // Stays an empty dictionary when there is no klantbeeld provider, so the difference
            // table then has no klantbeeld hours for any month.
            klantbeeldHoursInMonths = new Dictionary<Month, double>();
            if (klantbeeldInstelling != null) {
                klantbeeldHoursInMonths = DeeljaarCalculator.GetEffectiveHoursInMonthsFromDeeljaren(klantbeeldInstelling.Deeljaren, chosenYear);
            }

            // Fallbacks keep the table buildable: month 0 when no care data arrived, and the
            // requested BSN when the klantbeeld child was not found.
            KooDifferenceTable = new KooDifferenceYearTable(instellingInOpvanggegevens, klantbeeldHoursInMonths, afgenomenOpvanggegevens?.LaatstOntvangenMaandnummer ?? 0, KlantbeeldKind?.BSN ?? AfgenomenUrenKooPeriodeInfo.ChildBsn);
            SetVisibilityShowWhatToDoButton(KooDifferenceTable);

            foreach (MonthlyKooDifference monthlyData in KooDifferenceTable.Months) {

                // Each month spans from its first to its last day in the chosen year; for February
                // in a leap year DaysInMonth gives 29, so the range ends on day 29.
                var daysInMonth = DateTime.DaysInMonth(chosenYear, monthlyData.Month.ToMonthNumber());
                var startDate = new DateTime(chosenYear, monthlyData.Month.ToMonthNumber(), 1);
                var endDate = new DateTime(chosenYear, monthlyData.Month.ToMonthNumber(), daysInMonth);

                if (monthlyData.HasKlantbeeldHours) {
                    afgenomenUren.Ranges.Add(new SwimlaneRangeViewModel {
                        StartDate = startDate,
                        EndDate = endDate,
                        Value = monthlyData.KlantbeeldRoundedHours == null ? null : monthlyData.KlantbeeldRoundedHours.ToString()
                    });
                }

                // The && binds before the ||s, so a missing-hours month only gets a range when it
                // also has klantbeeld hours; out-of-bounds and final-stop months always get one.
                // For example, KooHours null, missing true, no klantbeeld hours and no other flag
                // gives no range.
                if (monthlyData.KooHours != null || (monthlyData.IsKooHoursMissing && monthlyData.HasKlantbeeldHours || monthlyData.IsKooHoursOutOfBounds || monthlyData.IsKooDefinitieveStop)) {
                    verwachteUren.Ranges.Add(new SwimlaneRangeViewModel {
                        StartDate = startDate,
                        EndDate = endDate,
                        Value = monthlyData.IsKooHoursMissing ? IsKooHoursMissingText : monthlyData.KooRoundedHours == null ? null : monthlyData.KooRoundedHours.ToString(),
                        IsOutOfBoundsValue = monthlyData.IsKooHoursOutOfBounds,
                        IsMissingValue = monthlyData.IsKooHoursMissing,
                        IsKooDefinitieveStop = monthlyData.IsKooDefinitieveStop,
                        AreKooAndKlantbeeldGastouderTypesIncompatible = monthlyData.HasKooMultipleLinesOfDataWithDiffOpvangTypes ||
                        monthlyData.HasKlantbeeldMultipleDeeljarenWithDiffOpvangTypes ||
                        monthlyData.AreKooAndKlantbeeldGastouderTypesIncompatible,
                        Parameter = monthlyData
                    });
                    // Events are only tracked for months that got a range in the expected-hours
                    // lane.
                    TrackMissingOrOutOfBoundsValues(monthlyData);
                }

                if (monthlyData.HasDifference) {
                    sameLineHeader.Ranges.Add(new SwimlaneRangeViewModel {
                        StartDate = startDate,
                        EndDate = endDate,
                        Value = monthlyData.RoundedDifference == null ? null : monthlyData.RoundedDifference.ToString(),
                        ChangeBackgroundAndTextColor = monthlyData.IsDifferenceAboveThreshold
                    });
                }
            }

            // Clearing first keeps the bound list at one schema after repeated refreshes.
            KoiSchemas.Clear();
            KoiSchemas.Add(Schema);
        }

        private static void TrackMissingOrOutOfBoundsValues(MonthlyKooDifference monthlyData) {
            // Missing hours count only when klantbeeld hours exist, the same rule as the range
            // condition. The else-if sends at most one event per month, and missing takes priority
            // over out-of-bounds.
            if (monthlyData.IsKooHoursMissing && monthlyData.HasKlantbeeldHours) {
                Analytics.TrackEvent("OpvangJaaroverzicht", "GeenGegevensOntvangen");
            }
            else if (monthlyData.IsKooHoursOutOfBounds) {
                Analytics.TrackEvent("OpvangJaaroverzicht", "OnjuisteGegevensOntvangen");
            }
        }

        private void SetVisibilityShowWhatToDoButton(KooDifferenceYearTable kooDifferenceTable) {
            // The visibility comes entirely from KooDifferenceLogic, and the result is also sent
            // as an analytics event with the ja/nee text from StringHelper.
            ShowWhatToDoButton = KooDifferenceLogic.TableContainsValidDifferences(kooDifferenceTable);
            Analytics.TrackEvent("OpvangJaaroverzicht", $"Verschil: {StringHelper.ConvertToJaNee(ShowWhatToDoButton)}");
        }

        private async Task NavigateToWhatToDo() {
            var currentPage = GetCurrentPage();
            var adviesController = new AdviesController();
            // The last argument tells the advice flow whether the provider came from the separate
            // lookup rather than from the klantbeeld.
            var actieadvies = await adviesController.Start(KooDifferenceTable, AfgenomenUrenKooPeriodeInfo, InstellingNietInKlantbeeld != null);
            // The advice page is pushed onto the navigation stack of the page that is currently
            // shown.
            await currentPage.Navigation.PushAsync(actieadvies);
        }

        private async Task ShowLRKInfoPopup(KotKlantbeeldInstellingModel instelling, bool onbekendeOpvang = false) {
            string detailBeschrijving = string.Empty;
            // For the placeholder provider, only the LA033 label and the Id are shown, with no
            // address or type data.
            if (onbekendeOpvang) {
                detailBeschrijving = Resources.Resources.LA033 + " " + instelling.Id;
            }
            else {
                // A non-null Land selects the LA034 label; otherwise LA033 is used.
                var landEnLrk = instelling.Land != null ? Resources.Resources.LA034 : Resources.Resources.LA033;
                // The enum values are passed as strings so that BepaalOpvangBeschrijving can check
                // for Gastouder before it uses the shared helper.
                var opvangbeschrijving = BepaalOpvangBeschrijving(instelling.InstellingSoort.ToString(), instelling.KinderopvangType.ToString());
                var adresbeschrijving = OpvangBeschrijvingHelper.BepaalAdresBeschrijving(instelling);
                detailBeschrijving = adresbeschrijving + "\n\n" + landEnLrk + " " + instelling.Id + "\n" + opvangbeschrijving;
            }

            GenericPopupViewModel viewModel = new GenericPopupViewModel {
                Title = instelling.Naam,
                Image = null,
                Text = detailBeschrijving,
                CloseCommand = new Command(async () => {
                    await PopupNavigation.Instance.PopAllAsync();
                }),
                CloseButtonText = Resources.Resources.KN010
            };

            Analytics.TrackPage("Jaaroverzicht");
            await PopupNavigation.Instance.PushAsync(new GenericPopupPage(viewModel));
        }

        private async Task ShowKooHoursInfoPopup(SchemaViewEntryTappedParameter monthlyData) {

            // The cast assumes the tapped entry came from the expected-hours lane, whose Parameter
            // is a MonthlyKooDifference.
            var monthlyDifference = (MonthlyKooDifference)monthlyData.Parameter;
            string title = string.Empty;
            string detailBeschrijving = string.Empty;

            // Checks run in priority order: out of bounds, missing, final stop, then type
            // mismatch. If no flag holds, the title and text stay empty and the popup is still
            // shown.
            if (monthlyDifference.IsKooHoursOutOfBounds) {
                title = Resources.Resources.LA300;
                detailBeschrijving = string.Format(Resources.Resources.LA301, Schema.Naam) + Environment.NewLine + Environment.NewLine
                    + string.Format(Resources.Resources.LA293, Schema.Naam);
            }
            else if (monthlyDifference.IsKooHoursMissing) {
                title = Resources.Resources.LA298;
                detailBeschrijving = string.Format(Resources.Resources.LA299, Schema.Naam) + Environment.NewLine + Environment.NewLine
                    + string.Format(Resources.Resources.LA293, Schema.Naam);
            }
            else if (monthlyDifference.IsKooDefinitieveStop) {
                // The stop date is shown one day later, so a stop on the last day of a month is
                // shown as the first day of the next month. A null stop date gives a null date
                // text.
                var dateStopOpvang = monthlyDifference.DateKooDefinitieveStop?.AddDays(1);
                var dateStopOpvangText = dateStopOpvang?.ToAppDateFormat();

                title = string.Format(Resources.Resources.LA323, dateStopOpvangText);
                detailBeschrijving = string.Format(Resources.Resources.LA324, Schema.Naam, NaamKind, dateStopOpvangText);
            }
            else if (monthlyDifference.HasKlantbeeldMultipleDeeljarenWithDiffOpvangTypes ||
                     monthlyDifference.HasKooMultipleLinesOfDataWithDiffOpvangTypes ||
                     monthlyDifference.AreKooAndKlantbeeldGastouderTypesIncompatible) {
                title = Resources.Resources.LA329;
                detailBeschrijving = string.Format(Resources.Resources.LA330, Schema.Naam, NaamKind);
            }

            GenericPopupViewModel viewModel = new GenericPopupViewModel {
                Title = title,
                Image = null,
                Text = detailBeschrijving,
                CloseCommand = new Command(async () => {
                    await PopupNavigation.Instance.PopAllAsync();
                }),
                CloseButtonText = Resources.Resources.KN010
            };

            Analytics.TrackPage("Jaaroverzicht");
            await PopupNavigation.Instance.PushAsync(new GenericPopupPage(viewModel));
        }

        private async Task GetAndShowDeeljaarDetails(SchemaViewEntryTappedParameter deeljaarEntry) {
            // Hours and rate ranges carry the deeljaar itself as their Parameter, set in
            // ConvertModelsToVM.
            var clickedDeeljaar = (KotKlantbeeldInstellingDeeljaarModel)deeljaarEntry.Parameter;
            var clickedDeeljaarIsRechterHelft = DeeljaarValtInRechterHelft(clickedDeeljaar);

            // Single requires exactly one provider with this Id in KlantbeeldKind; zero or several
            // matches throw.
            var klantbeeldInstelling = KlantbeeldKind.Instellingen.Single(x => x.Id.Equals(clickedDeeljaar.Id));
            // Groups the deeljaren that start in the same month and fall on the same side of it as
            // the tapped one. For example, with a tap on a deeljaar from day 16 to 31, one from
            // day 1 to 15 of that month is left out.
            var deeljaren = klantbeeldInstelling.Deeljaren
                .Where(x => x.IngangsDatum.Month == clickedDeeljaar.IngangsDatum.Date.Month
                 && DeeljaarValtInRechterHelft(x) == clickedDeeljaarIsRechterHelft).ToList();

            var deeljaarDetails = new List<DeeljaarDetailViewModel>();
            foreach (KotKlantbeeldInstellingDeeljaarModel deeljaar in deeljaren) {
                // Unlike the swimlane flag, this does not check for a capping text, so Text takes
                // Aftoppingstekst whenever hours or rate exceed their capped values.
                var hasAftopping = deeljaar.AantalUren > deeljaar.AantalUrenAfgetopt || deeljaar.Uurtarief > deeljaar.UurtariefAfgetopt;
                var opvangbeschrijving = OpvangBeschrijvingHelper.BepaalOpvangBeschrijving(klantbeeldInstelling.InstellingSoort, deeljaar.OpvangType);
                var deeljaarDetail = new DeeljaarDetailViewModel {
                    Title = string.Format(Resources.Resources.LA019,
                        deeljaar.IngangsDatum.ToString(GlobalAppSettings.Settings.DateFormat),
                        deeljaar.EindDatum.ToString(GlobalAppSettings.Settings.DateFormat)),
                    SubTitel = string.Format(Resources.Resources.LA020,
                        deeljaar.AantalUren, deeljaar.Uurtarief.ToString("N", CultureInfo.CurrentCulture), opvangbeschrijving),
                    Text = hasAftopping ? deeljaar.Aftoppingstekst : string.Empty
                };
                // The screen-reader text joins title, subtitle and text with ". ", even when the
                // text is empty.
                deeljaarDetail.A11y = deeljaarDetail.Title + ". " + deeljaarDetail.SubTitel + ". " + deeljaarDetail.Text;
                deeljaarDetails.Add(deeljaarDetail);
            }
            var viewModel = new MultiDetailPopupViewModel {
                CloseButtonText = Resources.Resources.KN010,
                CloseCommand = new Command(async () => {
                    await PopupNavigation.Instance.PopAllAsync();
                }),
                DeeljarenDetails = deeljaarDetails,
                IsIconVisible = false
            };

            await PopupNavigation.Instance.PushAsync(new MultiDetailPopupPage(viewModel));
        }

        /// <summary>
        /// True when the start day is 8 or later and the end day is 16 or later. For example, day
        /// 16 to day 31 gives true, while day 1 to day 15 fails on the start day.
        /// </summary>
        private bool DeeljaarValtInRechterHelft(KotKlantbeeldInstellingDeeljaarModel deeljaar) {
            return deeljaar.IngangsDatum.Day >= 8 && deeljaar.IngangsDatum.Day <= 31
                && deeljaar.EindDatum.Day >= 16 && deeljaar.EindDatum.Day <= 31;
        }

        private string BepaalOpvangBeschrijving(string soortOpvang, string typeOpvang) {
            // A string that does not parse as InstellingSoort counts as not Gastouder and goes to
            // the shared helper; Gastouder gets the LA112 text.
            var isGastouder = Enum.TryParse(soortOpvang, out InstellingSoort instellingSoort) && instellingSoort == InstellingSoort.Gastouder;
            return isGastouder ? Resources.Resources.LA112 : OpvangBeschrijvingHelper.BepaalOpvangBeschrijving(soortOpvang, typeOpvang);
        }
    }
}
