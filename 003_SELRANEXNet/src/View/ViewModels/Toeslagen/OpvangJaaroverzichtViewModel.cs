/*
 * Builds a one-year overview for one child at one childcare organisation, comparing the hours in
 * the customer profile with the hours the organisation reported, and lays them out as a single
 * schema of five swimlanes. Each time the view appears, RefreshData loads the year's profile and
 * the received-care data, then picks out the child and organisation by the BSN and id in the info
 * object passed to the constructor. ConvertModelsToVM then turns those records into date ranges
 * and a month-by-month difference table. Tap commands open popups for sub-year details, monthly
 * hour issues and organisation info, and the difference table decides whether the advice flow is
 * offered.
 */
using BraroNix.Analytics;
using SELRANEX.Net.Configuration;
using SELRANEX.Net.Data.Enums;
using SELRANEX.Net.Data.Extensions;
using SELRANEX.Net.Data.Models;
using SELRANEX.Net.Enums;
using SELRANEX.Net.Exceptions;
using SELRANEX.Net.Helpers;
using SELRANEX.Net.Resources;
using SELRANEX.Net.Services;
using SELRANEX.Net.Services.Data;
using SELRANEX.Net.Services.Klantbeeld;
using SELRANEX.Net.View.Controls.Views;
using SELRANEX.Net.View.Pages;
using SELRANEX.Net.View.Pages.Framework;
using SELRANEX.Net.View.ViewModels.Framework;
using SELRANEX.Net.View.ViewModels.Toeslagen.Adviseringen;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace SELRANEX.Net.View.ViewModels.Toeslagen
{
    public class OpvangJaaroverzichtViewModel : AbstractViewModel
    {
        /// <summary>
        /// Shown in the organisation-hours lane in place of a number for months flagged as having
        /// missing hours.
        /// </summary>
        private const string IsKooHoursMissingText = "?";

        /// <summary>
        /// Resolved once in the constructor and used to register that the view was shown and to ask
        /// for pilot feedback.
        /// </summary>
        private readonly IPilotFeedbackService _pilotFeedbackService;

        /// <summary>
        /// Bound collection that only ever holds the schema built by ConvertModelsToVM; it is
        /// cleared before the add so a refresh replaces the schema instead of appending a second
        /// one.
        /// </summary>
        public ObservableCollection<KoiSchemaViewModel> KoiSchemas { get; } = new ObservableCollection<KoiSchemaViewModel>();

        /// <summary>
        /// The info object carries the year, child BSN and organisation id that every lookup in the
        /// load step is keyed on.
        /// </summary>
        public OpvangJaaroverzichtViewModel(AfgenomenUrenKooPeriodeInfo info) : base(null)
        {
            AfgenomenUrenKooPeriodeInfo = info;

            _pilotFeedbackService = ServiceContainer.Resolve<IPilotFeedbackService>();
        }

        /// <summary>
        /// Like the other backing fields below, its property setter skips equal values and raises
        /// PropertyChanged only on a real change.
        /// </summary>
        private AfgenomenUrenKooPeriodeInfo afgenomenUrenKooPeriodeInfo;

        public AfgenomenUrenKooPeriodeInfo AfgenomenUrenKooPeriodeInfo
        {
            get => this.afgenomenUrenKooPeriodeInfo;
            private set
            {
                if (Equals(this.afgenomenUrenKooPeriodeInfo, value))
                {
                    return;
                }

                this.afgenomenUrenKooPeriodeInfo = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Organisation from the customer profile whose Id matches the info's KooId; null when the
        /// child has no such organisation, which drives the fallbacks in KoiTappedCommand and
        /// ConvertModelsToVM.
        /// </summary>
        private KlantbeeldInstellingModel klantbeeldInstelling;

        public KlantbeeldInstellingModel KlantbeeldInstelling
        {
            get => this.klantbeeldInstelling;
            private set
            {
                if (Equals(this.klantbeeldInstelling, value))
                {
                    return;
                }

                this.klantbeeldInstelling = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Filled only when the profile lacks the organisation but the received-care data has it,
        /// by looking the id up through ZoekInstellingHelper.
        /// </summary>
        private KlantbeeldInstellingModel instellingNietInKlantbeeld;

        public KlantbeeldInstellingModel InstellingNietInKlantbeeld
        {
            get => this.instellingNietInKlantbeeld;
            private set
            {
                if (Equals(this.instellingNietInKlantbeeld, value))
                {
                    return;
                }

                this.instellingNietInKlantbeeld = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Placeholder created on tap when neither lookup found the organisation, holding a
        /// resource name and the id taken from the received-care data.
        /// </summary>
        private KlantbeeldInstellingModel onbekendeOpvang;

        public KlantbeeldInstellingModel OnbekendeOpvang
        {
            get => this.onbekendeOpvang;
            private set
            {
                if (Equals(this.onbekendeOpvang, value))
                {
                    return;
                }

                this.onbekendeOpvang = value;
                this.OnPropertyChanged();
            }
        }

        private KlantbeeldKindModel klantbeeldKind;

        public KlantbeeldKindModel KlantbeeldKind
        {
            get => this.klantbeeldKind;
            private set
            {
                if (Equals(this.klantbeeldKind, value))
                {
                    return;
                }

                this.klantbeeldKind = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Child record in the received-care data matched on BSN; stays null when that data has no
        /// record for this child.
        /// </summary>
        private Kind afgenomenOpvanggegevensKindModel;

        public Kind AfgenomenOpvanggegevensKindModel
        {
            get => this.afgenomenOpvanggegevensKindModel;
            private set
            {
                if (Equals(this.afgenomenOpvanggegevensKindModel, value))
                {
                    return;
                }

                this.afgenomenOpvanggegevensKindModel = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Organisation record for this child in the received-care data, matched on IdKoi; it feeds
        /// the difference table, the placeholder and the lookup of an organisation missing from the
        /// profile.
        /// </summary>
        private KOInstelling afgenomenOpvanggevensInstellingModel;

        public KOInstelling AfgenomenOpvanggevensInstellingModel
        {
            get => this.afgenomenOpvanggevensInstellingModel;
            set
            {
                if (Equals(this.afgenomenOpvanggevensInstellingModel, value))
                {
                    return;
                }

                this.afgenomenOpvanggevensInstellingModel = value;
                this.OnPropertyChanged();
            }
        }

        private AfgenomenOpvangGegevensModel afgenomenOpvanggegevens;

        public AfgenomenOpvangGegevensModel AfgenomenOpvanggegevens
        {
            get => this.afgenomenOpvanggegevens;
            private set
            {
                if (Equals(this.afgenomenOpvanggegevens, value))
                {
                    return;
                }

                this.afgenomenOpvanggegevens = value;
                this.OnPropertyChanged();
            }
        }

        private KlantbeeldModel klantbeeldModel;

        public KlantbeeldModel KlantbeeldModel
        {
            get => this.klantbeeldModel;
            private set
            {
                if (Equals(this.klantbeeldModel, value))
                {
                    return;
                }

                this.klantbeeldModel = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Rebuilt on every ConvertModelsToVM; the hour popups read its Naam for their texts, so it
        /// has to exist before any tap is handled.
        /// </summary>
        private KoiSchemaViewModel schema;

        public KoiSchemaViewModel Schema
        {
            get => this.schema;
            set
            {
                if (Equals(this.schema, value))
                {
                    return;
                }

                this.schema = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Month-by-month comparison built in ConvertModelsToVM; it also sets the what-to-do button
        /// and is handed to the advice controller.
        /// </summary>
        private KooDifferenceYearTable kooDifferenceTable;

        public KooDifferenceYearTable KooDifferenceTable
        {
            get => this.kooDifferenceTable;
            private set
            {
                if (Equals(this.kooDifferenceTable, value))
                {
                    return;
                }

                this.kooDifferenceTable = value;
                this.OnPropertyChanged();
            }
        }

        private string infoText;

        public string InfoText
        {
            get => this.infoText;
            set
            {
                if (string.Equals(this.infoText, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.infoText = value;
                // ShowInfoText is derived from InfoText, so its change is raised here too; without
                // this a binding on ShowInfoText would not update.
                this.OnPropertyChanged(nameof(this.ShowInfoText));
                this.OnPropertyChanged();
            }
        }

        private string latestUpdateText;

        public string LatestUpdateText
        {
            get => this.latestUpdateText;
            set
            {
                if (string.Equals(this.latestUpdateText, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.latestUpdateText = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Constant true, exposed for binding.
        /// </summary>
        public bool HasWijzigenCommand => true;

        private bool isLoading;
        public bool IsLoading
        {
            get => this.isLoading;
            set
            {
                if (this.isLoading == value)
                {
                    return;
                }

                this.isLoading = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Set to true at the end of every RefreshData, also after an error popup was shown.
        /// </summary>
        private bool isInitialized;

        public bool IsInitialized
        {
            get => this.isInitialized;
            set
            {
                if (this.isInitialized == value)
                {
                    return;
                }

                this.isInitialized = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Null and empty both hide the info text.
        /// </summary>
        public bool ShowInfoText => !string.IsNullOrEmpty(this.InfoText);

        private bool showWhatToDoButton;

        public bool ShowWhatToDoButton
        {
            get => this.showWhatToDoButton;
            set
            {
                if (this.showWhatToDoButton == value)
                {
                    return;
                }

                this.showWhatToDoButton = value;
                this.OnPropertyChanged();
            }
        }

        private string naamKind;

        public string NaamKind
        {
            get => this.naamKind;
            set
            {
                if (string.Equals(this.naamKind, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.naamKind = value;
                this.OnPropertyChanged();
            }
        }

        private string pageTitle;

        public string PageTitle
        {
            get => this.pageTitle;
            set
            {
                if (string.Equals(this.pageTitle, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.pageTitle = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// A new Command is created on every read of the property; entries whose parameter is not
        /// clickable are ignored, clickable ones open the sub-year details popup.
        /// </summary>
        public ICommand EntryTappedCommand => new Command<SchemaViewEntryTappedParameter>(async deeljaarEntry =>
        {
            if (deeljaarEntry.IsClickable)
            {
                await this.GetAndShowDeeljaarDetails(deeljaarEntry);
            }
        });

        /// <summary>
        /// The tapped entry's Parameter is the MonthlyKooDifference attached to the
        /// organisation-lane range in ConvertModelsToVM.
        /// </summary>
        public ICommand KOOHoursEntryTappedCommand => new Command<SchemaViewEntryTappedParameter>(async monthlyData =>
        {
            await this.ShowKooHoursInfoPopup(monthlyData);
        });


        /// <summary>
        /// Chooses the organisation to show in order: profile organisation, then the looked-up one,
        /// then a placeholder from the received-care id; when all three are null the tap does
        /// nothing.
        /// </summary>
        public ICommand KoiTappedCommand => new Command(async () =>
        {
            if (this.KlantbeeldInstelling != null)
            {
                await this.ShowLRKInfoPopup(this.KlantbeeldInstelling);
            }
            else if (this.InstellingNietInKlantbeeld != null)
            {
                await this.ShowLRKInfoPopup(this.InstellingNietInKlantbeeld);
            }
            else if (AfgenomenOpvanggevensInstellingModel != null)
            {
                // Passing true to the popup makes it show only the label and id, since the
                // placeholder carries no address or care type.
                OnbekendeOpvang = new KlantbeeldInstellingModel
                {
                    Naam = Resources.Resources.LA302,
                    Id = AfgenomenOpvanggevensInstellingModel.IdKoi
                };
                await this.ShowLRKInfoPopup(this.OnbekendeOpvang, true);
            }
        });

        public ICommand WhatToDoCommand => new Command(async () =>
        {
            await this.NavigateToWhatToDo();
        });

        public ICommand RefreshCommand => new Command(async () =>
       {
           await this.RefreshData();
       });

        /// <summary>
        /// Registers the view, awaits the full refresh, then runs the base hook and starts the
        /// feedback check without awaiting it.
        /// </summary>
        public override async void OnAppearing()
        {
            _pilotFeedbackService.RegisterShowingToeslagenView();

            await this.RefreshData();

            base.OnAppearing();

            this.AskFeedbackIfNeededAsync();
        }

        /// <summary>
        /// Wrapper that lets OnAppearing start the feedback request without waiting for it.
        /// </summary>
        private async void AskFeedbackIfNeededAsync()
        {
            await _pilotFeedbackService.AskFeedbackIfNeededAsync(Navigation);
        }

        /// <summary>
        /// IsLoading is reset and IsInitialized set after the try/catch, so both happen whether
        /// loading succeeded or not; most load errors are already caught inside
        /// LoadDataForAfgenomenUrenKooPeriodeInfo, so this catch mainly sees failures from
        /// ConvertModelsToVM or the feedback call.
        /// </summary>
        private async Task RefreshData()
        {
            this.IsLoading = true;

            try
            {
                await this.LoadDataForAfgenomenUrenKooPeriodeInfo();

                this.ConvertModelsToVM();

                await _pilotFeedbackService.AskFeedbackIfNeededAsync(Navigation);
            }
            catch (Exception ex)
            {
                // Reports the exception with message, stack traces and inner exception, replacing
                // null values with empty strings.
                Analytics.TrackHandledException(ex, new Dictionary<string, string>
                {
                    { "Method", "HandleExceptionWithMessage" },
                    { "ErrorMessage", ex.Message ?? string.Empty },
                    { "Stacktrace", ex.StackTrace ?? string.Empty },
                    { "InnerException", $"{ex.InnerException}" },
                    { "InnerException StackTrace", ex.InnerException?.StackTrace ?? string.Empty }
                });

                await ShowGenericErrorMessage();
            }

            this.IsLoading = false;
            this.IsInitialized = true;
        }

        /// <summary>
        /// The close button first pops every open popup and then closes the current page through
        /// NavigationHelper, so dismissing the error also leaves the overview.
        /// </summary>
        public async Task ShowGenericErrorMessage()
        {
            var page = new SELRANEX.Net.View.Pages.Framework.GenericPopupPage(new GenericPopupViewModel
            {
                CloseButtonText = Resources.Resources.KN010,
                Text = Resources.Resources.FO023,
                CloseCommand = new Command(async () =>
                {
                    await PopupNavigation.Instance.PopAllAsync();
                    await NavigationHelper.CloseAsync();
                }),
                Title = Resources.Resources.PI017
            });
            await PopupNavigation.Instance.PushAsync(page);
        }

        /// <summary>
        /// Steps run in order because later ones need earlier results: profile first, then the
        /// child and organisation lookups, then the received-care data, then the lookup that needs
        /// both sources. A KlantbeeldException goes to the app's business layer; any other
        /// exception is only logged, and the method returns normally with whatever properties were
        /// set before the failure.
        /// </summary>
        private async Task LoadDataForAfgenomenUrenKooPeriodeInfo()
        {
            try
            {
                // Fetches or refreshes the profile for the info's year; the result is read back
                // from the service's Klantbeeld property rather than returned.
                await KlantbeeldService.Instance.GetOrRefreshKlantbeeldForYear(AfgenomenUrenKooPeriodeInfo.Year);
                this.KlantbeeldModel = KlantbeeldService.Instance.Klantbeeld;

                // Matched on BSN; with duplicates the first match wins.
                this.KlantbeeldKind = this.KlantbeeldModel.Burger.Beschikking.Kinderen.FirstOrDefault(x => x.BSN.Equals(AfgenomenUrenKooPeriodeInfo.ChildBsn));
                this.KlantbeeldInstelling = this.KlantbeeldKind.Instellingen.FirstOrDefault(x => x.Id.Equals(AfgenomenUrenKooPeriodeInfo.KooId));

                this.NaamKind = this.KlantbeeldKind.VolledigeNaam;
                // The page title is the LA022 resource formatted with the child's full name.
                this.PageTitle = string.Format(Resources.Resources.LA022, this.NaamKind);

                this.AfgenomenOpvanggegevens = await AfgenomenOpvangDataService.Instance.GetAfgenomenOpvangAsync(AfgenomenUrenKooPeriodeInfo.Year);
                if (this.AfgenomenOpvanggegevens != null)
                {
                    this.AfgenomenOpvanggegevensKindModel = this.AfgenomenOpvanggegevens.Kinderen.FirstOrDefault(x => x.Bsn.Equals(AfgenomenUrenKooPeriodeInfo.ChildBsn));
                    if (this.AfgenomenOpvanggegevensKindModel != null)
                    {
                        this.AfgenomenOpvanggevensInstellingModel = this.AfgenomenOpvanggegevensKindModel.Instellingen.FirstOrDefault(x => x.IdKoi.Equals(AfgenomenUrenKooPeriodeInfo.KooId));
                    }

                    // Month names come from the nl-NL culture regardless of the device culture;
                    // GetMonthName accepts 1 to 13 and throws for other values such as 0.
                    var monthName = CultureInfo.GetCultureInfo("nl-NL").DateTimeFormat.GetMonthName(this.AfgenomenOpvanggegevens.LaatstOntvangenMaandnummer);
                    this.LatestUpdateText = string.Format(Resources.Resources.LA297, monthName);
                }

                // The extra lookup runs only when the profile lacks the organisation and the
                // received-care data has it.
                if (this.KlantbeeldInstelling == null && AfgenomenOpvanggevensInstellingModel != null)
                {
                    this.InstellingNietInKlantbeeld = await ZoekInstellingHelper.ZoekInstelling(AfgenomenOpvanggevensInstellingModel.IdKoi);
                }

                // Marks the received data as read up to the latest received month, keyed by child
                // BSN, organisation id and year.
                AfgenomenOpvangService.Instance.MarkAfgenomenOpvangAsRead(AfgenomenUrenKooPeriodeInfo.ChildBsn, AfgenomenUrenKooPeriodeInfo.KooId, AfgenomenUrenKooPeriodeInfo.Year, AfgenomenOpvanggegevens.LaatstOntvangenMaandnummer);
            }
            catch (KlantbeeldException ex)
            {
                ((App)Application.Current).BusinessLayer.HandleKlantbeeldException(ex);
            }
            catch (Exception ex)
            {
                Analytics.TrackHandledException(ex, new Dictionary<string, string>
                {
                    { "Method", "FillData" },
                    { "ExceptionMessage", ex.Message ?? string.Empty },
                    { "StackTrace", ex.StackTrace ?? string.Empty },
                    { "InnerException", $"{ex.InnerException}" },
                    { "InnerException StackTrace", ex.InnerException?.StackTrace ?? string.Empty }
                });

            }
        }

        /// <summary>
        /// Month dates and the spreading of hours use the app-wide chosen year, not the Year in the
        /// info object.
        /// </summary>
        private void ConvertModelsToVM()
        {
            // Initialize vars
            int currentYear = GlobalAppSettings.Settings.ChosenYear;

            // Properties are copied into locals so the rest of the build works on one consistent
            // set of values.
            KlantbeeldInstellingModel actueleInstelling = this.KlantbeeldInstelling;
            KlantbeeldInstellingModel actueleInstellingNietInKlantbeeld = this.InstellingNietInKlantbeeld;
            KOInstelling afgenomenOpvanggegevensInstelling = this.AfgenomenOpvanggevensInstellingModel;
            AfgenomenOpvangGegevensModel afgenomenOpvanggegevens = this.AfgenomenOpvanggegevens;

            // Prepare the koi schemas
            this.Schema = new KoiSchemaViewModel();

            // Create the swimlanes
            var swimlaneKlantbeeldAfgenomenOpvang = new SwimlaneViewModel { Title = Resources.Resources.LA296 };
            // Lanes are added in display order: profile hours, hourly rate, profile monthly hours,
            // organisation hours and the bold difference lane.
            Schema.Swimlanes.Add(swimlaneKlantbeeldAfgenomenOpvang);

            var swimlaneUurtarief = new SwimlaneViewModel { Title = Resources.Resources.LA024 };
            Schema.Swimlanes.Add(swimlaneUurtarief);

            var swimlaneKlantbeeldKinderopvangtoeslag = new SwimlaneViewModel { Title = Resources.Resources.LA276 };
            Schema.Swimlanes.Add(swimlaneKlantbeeldKinderopvangtoeslag);

            var swimlaneKoiKinderopvangtoeslag = new SwimlaneViewModel { Title = Resources.Resources.LA277 };
            Schema.Swimlanes.Add(swimlaneKoiKinderopvangtoeslag);

            var swimlaneKoiDifference = new SwimlaneViewModel { Title = Resources.Resources.LA278, FontFamily = Fonts.FontBold };
            Schema.Swimlanes.Add(swimlaneKoiDifference);

            // Set the header info
            Dictionary<Month, double> idealHoursInMonths;

            // With a profile organisation, the header shows its name and label, and each sub-year
            // becomes one range in each of the first two lanes.
            if (actueleInstelling != null)
            {
                // LA034 is used for a foreign organisation and LA033 otherwise, followed by ": "
                // and the id.
                string lrkLabel = actueleInstelling.IsBuitenlandseInstelling ? Resources.Resources.LA034 + ": " + actueleInstelling.Id : Resources.Resources.LA033 + ": " + actueleInstelling.Id;
                Schema.Naam = actueleInstelling.Naam;
                Schema.Lrk = lrkLabel;

                foreach (KlantbeeldInstellingDeeljaarModel deeljaar in actueleInstelling.Deeljaren)
                {
                    // Flagged as capped only when a capping text exists and hours or rate exceed
                    // their capped value; for example 200 hours capped at 180 with a text present
                    // gives true.
                    bool showAftoppingText = deeljaar.Aftoppingstekst != null && (deeljaar.AantalUren > deeljaar.AantalUrenAfgetopt || deeljaar.Uurtarief > deeljaar.UurtariefAfgetopt);
                    // Spoken accessibility text for the hours range; the rate range gets none.
                    var testingA11YLabelText = $"van {deeljaar.IngangsDatum.ToShortDateString()} tot en met {deeljaar.EindDatum.ToShortDateString()} is het aantal uren opvang {deeljaar.AantalUren} bij {actueleInstelling.Naam} met LRK {actueleInstelling.Id} voor een uurtarief van {deeljaar.Uurtarief} euro";
                    swimlaneKlantbeeldAfgenomenOpvang.Ranges.Add(new SwimlaneRangeViewModel { StartDate = deeljaar.IngangsDatum, EndDate = deeljaar.EindDatum, Value = deeljaar.AantalUren.ToString(), Parameter = deeljaar, IsAfgetopt = showAftoppingText, A11yText = testingA11YLabelText, IsClickableDeeljaar = true });
                    swimlaneUurtarief.Ranges.Add(new SwimlaneRangeViewModel { StartDate = deeljaar.IngangsDatum, EndDate = deeljaar.EindDatum, Value = deeljaar.Uurtarief.ToString("N"), Parameter = deeljaar, IsAfgetopt = showAftoppingText, IsClickableDeeljaar = true });
                }
            }

            // Without a profile organisation, a looked-up one supplies the name and bare id
            // without label; with neither, the placeholder resource name is used and an icon is
            // shown.
            if (actueleInstelling == null && actueleInstellingNietInKlantbeeld != null)
            {
                Schema.Naam = actueleInstellingNietInKlantbeeld.Naam;
                Schema.Lrk = actueleInstellingNietInKlantbeeld.Id;
            }
            else if (actueleInstelling == null && actueleInstellingNietInKlantbeeld == null)
            {
                Schema.Naam = Resources.Resources.LA302;
                Schema.ShowIcon = true;
            }

            // Stays empty when the profile has no organisation, so the difference table then gets
            // no ideal hours to compare against.
            idealHoursInMonths = new Dictionary<Month, double>();

            if (actueleInstelling != null)
            {
                // Spreads the sub-year hours over the months of the chosen year.
                idealHoursInMonths = DeeljaarCalculator.GetEffectiveHoursInMonthsFromDeeljaren(actueleInstelling.Deeljaren, currentYear);
            }

            // The latest received month becomes 0 when there is no received-care data; the child
            // BSN comes from the profile.
            KooDifferenceTable = new KooDifferenceYearTable(afgenomenOpvanggegevensInstelling, idealHoursInMonths, afgenomenOpvanggegevens?.LaatstOntvangenMaandnummer ?? 0, this.KlantbeeldKind.BSN);

            this.SetVisibilityShowWhatToDoButton(this.KooDifferenceTable);

            // Loop through data, attach to the swimlanes
            foreach (MonthlyKooDifference monthlyData in KooDifferenceTable.Months)
            {
                // Each month spans its first to last day, for example February 2024 gives 29 days
                // and a range from 1 to 29 February.
                int daysInMonth = DateTime.DaysInMonth(currentYear, monthlyData.Month.ToMonthNumber());
                DateTime monthStartDate = new DateTime(currentYear, monthlyData.Month.ToMonthNumber(), 1);
                DateTime monthEndDate = new DateTime(currentYear, monthlyData.Month.ToMonthNumber(), daysInMonth);

                // Add Klantbeeld Kinderopvangtoeslag swimlanerange
                if (monthlyData.HasKlantbeeldHours)
                {
                    // The rounded profile hours go in only for months that have profile hours.
                    swimlaneKlantbeeldKinderopvangtoeslag.Ranges.Add(new SwimlaneRangeViewModel
                    {
                        StartDate = monthStartDate,
                        EndDate = monthEndDate,
                        Value = monthlyData.KlantbeeldRoundedHours?.ToString()
                    });
                }

                // Add swimlanerange Kinderopvangtoeslag (KOI)
                if (monthlyData.KooHours != null || monthlyData.IsKooHoursMissing && monthlyData.HasKlantbeeldHours || monthlyData.IsKooHoursOutOfBounds || monthlyData.IsKooDefinitieveStop)
                {
                    // A range is added when the organisation reported hours, when hours are
                    // missing while the profile has hours, when hours are out of bounds or when a
                    // definitive stop applies; the incompatibility flag combines three separate
                    // type checks.
                    swimlaneKoiKinderopvangtoeslag.Ranges.Add(new SwimlaneRangeViewModel
                    {
                        StartDate = monthStartDate,
                        EndDate = monthEndDate,
                        Value = monthlyData.IsKooHoursMissing ? IsKooHoursMissingText : monthlyData.KooRoundedHours?.ToString(),
                        IsOutOfBoundsValue = monthlyData.IsKooHoursOutOfBounds,
                        IsMissingValue = monthlyData.IsKooHoursMissing,
                        IsKooDefinitieveStop = monthlyData.IsKooDefinitieveStop,
                        AreKooAndKlantbeeldGastouderTypesIncompatible = monthlyData.HasKooMultipleLinesOfDataWithDiffOpvangTypes || monthlyData.HasKlantbeeldMultipleDeeljarenWithDiffOpvangTypes || monthlyData.AreKooAndKlantbeeldGastouderTypesIncompatible,
                        Parameter = monthlyData
                    });

                    // Tracking runs only for months that got a range here.
                    TrackMissingOrOutOfBoundsValues(monthlyData);
                }

                // Add swimlanerange Jouw situatie (verschil berekening)
                if (monthlyData.HasDifference)
                {
                    // Only months with a difference get a range; differences above the threshold
                    // switch background and text colours.
                    swimlaneKoiDifference.Ranges.Add(new SwimlaneRangeViewModel
                    {
                        StartDate = monthStartDate,
                        EndDate = monthEndDate,
                        Value = monthlyData.RoundedDifference?.ToString(),
                        ChangeBackgroundAndTextColor = monthlyData.IsDifferenceAboveThreshold,
                    });
                }
            }

            // Cleared before the add so the bound collection always holds exactly the newly built
            // schema.
            this.KoiSchemas.Clear();
            this.KoiSchemas.Add(Schema);
        }

        /// <summary>
        /// At most one event per month, and missing hours with profile hours take precedence over
        /// out-of-bounds hours.
        /// </summary>
        private static void TrackMissingOrOutOfBoundsValues(MonthlyKooDifference monthlyData)
        {
            if (monthlyData.IsKooHoursMissing && monthlyData.HasKlantbeeldHours)
            {
                Analytics.TrackEvent(TrackingEventCategory.OpvangJaaroverzicht.ToString(), TrackingEventName.GeenGegevensOntvangen.ToString());
            }
            else if (monthlyData.IsKooHoursOutOfBounds)
            {
                Analytics.TrackEvent(TrackingEventCategory.OpvangJaaroverzicht.ToString(), TrackingEventName.OnjuisteGegevensOntvangen.ToString());
            }
        }

        private void SetVisibilityShowWhatToDoButton(KooDifferenceYearTable kooDifferenceTable)
        {
            // Visibility comes from KooDifferenceLogic and is tracked as "Verschil: " followed by
            // the ja/nee text from StringHelper.
            ShowWhatToDoButton = KooDifferenceLogic.TableContainsValidDifferences(kooDifferenceTable);

            Analytics.TrackEvent(TrackingEventCategory.OpvangJaaroverzicht.ToString(), string.Format("Verschil: {0}", StringHelper.ConvertToJaNee(ShowWhatToDoButton)));
        }

        /// <summary>
        /// Passes the difference table, the info object and whether the organisation was found
        /// outside the profile to the advice controller, then pushes the page it returns on the
        /// current page's navigation.
        /// </summary>
        private async Task NavigateToWhatToDo()
        {
            var currentPage = this.GetCurrentPage();
            var controller = new AdviesController();
            var startPage = await controller.Start(KooDifferenceTable, AfgenomenUrenKooPeriodeInfo, this.InstellingNietInKlantbeeld != null);
            await currentPage.Navigation.PushAsync(startPage);
        }

        /// <summary>
        /// For the placeholder the text is only the LA033 label and id; otherwise it is the
        /// address, a blank line, the label with the id (LA034 when Land is set) and a line with
        /// the care description.
        /// </summary>
        private async Task ShowLRKInfoPopup(KlantbeeldInstellingModel instelling, bool onbekendeOpvang = false)
        {
            var afbeelding = string.Empty;

            if (onbekendeOpvang)
            {
                var lrkLabel = Resources.Resources.LA033 + " " + instelling.Id;
                afbeelding = lrkLabel;
            }
            else
            {
                var lrkLabel = (instelling.Land != null) ? Resources.Resources.LA034 : Resources.Resources.LA033;
                // Uses the local BepaalOpvangBeschrijving, which returns LA112 for a municipal
                // organisation before falling back to the helper.
                var opvangBeschrijving = BepaalOpvangBeschrijving(instelling.InstellingSoort.ToString(), instelling.KinderopvangType.ToString());
                var adresBeschrijving = OpvangBeschrijvingHelper.BepaalAdresBeschrijving(instelling);

                afbeelding = adresBeschrijving + "\n\n" + lrkLabel + " " + instelling.Id + "\n" + opvangBeschrijving;
            }

            var model = new GenericPopupViewModel
            {
                Title = instelling.Naam,
                Image = null,
                Text = afbeelding,
                CloseCommand = new Command(async () =>
                    {
                        await PopupNavigation.Instance.PopAllAsync();
                    }),
                CloseButtonText = Resources.Resources.KN010
            };
            Analytics.TrackPage("Jaaroverzicht");
            var page = new GenericPopupPage(model);
            await PopupNavigation.Instance.PushAsync(page);
        }

        /// <summary>
        /// The cast relies on Parameter being the MonthlyKooDifference set on organisation-lane
        /// ranges. Checks go in priority order: out-of-bounds, missing, definitive stop,
        /// incompatible care types; when none applies, the title and text stay empty.
        /// </summary>
        private async Task ShowKooHoursInfoPopup(SchemaViewEntryTappedParameter monthlyData)
        {
            var kooHours = (MonthlyKooDifference)monthlyData.Parameter;

            var title = string.Empty;
            var text = string.Empty;

            if (kooHours.IsKooHoursOutOfBounds)
            {
                title = Resources.Resources.LA300;
                text = string.Format(Resources.Resources.LA301, Schema.Naam) + Environment.NewLine + Environment.NewLine + string.Format(Resources.Resources.LA293, Schema.Naam);
            }
            else if (kooHours.IsKooHoursMissing)
            {
                title = Resources.Resources.LA298;
                text = string.Format(Resources.Resources.LA299, Schema.Naam) + Environment.NewLine + Environment.NewLine + string.Format(Resources.Resources.LA293, Schema.Naam);
            }
            else if (kooHours.IsKooDefinitieveStop)
            {
                // Er wordt officieel geld uitbetaald tot de begindatum van de stop-periode
                // Dus in dit geval voegen we nog één dag toe zodat de begindatum ook wordt meegenomen in de tekst.
                DateTimeOffset? displayDate = kooHours.DateKooDefinitieveStop?.AddDays(1);
                // A null stop date leaves the date string null in both formatted texts.
                var displayDateString = displayDate.HasValue ? DateTimeHelper.ToAppDateFormat(displayDate.Value) : null;
                title = string.Format(Resources.Resources.LA323, displayDateString);
                text = string.Format(Resources.Resources.LA324, Schema.Naam, this.NaamKind, displayDateString);
            }
            else if (kooHours.HasKlantbeeldMultipleDeeljarenWithDiffOpvangTypes || kooHours.HasKooMultipleLinesOfDataWithDiffOpvangTypes || kooHours.AreKooAndKlantbeeldGastouderTypesIncompatible)
            {
                 title = Resources.Resources.LA329;
                 text = string.Format(Resources.Resources.LA330, Schema.Naam, this.NaamKind);
            }

            var model = new GenericPopupViewModel
            {
                Title = title,
                Image = null,
                Text = text,
                CloseCommand = new Command(async () =>
                {
                    await PopupNavigation.Instance.PopAllAsync();
                }),
                CloseButtonText = Resources.Resources.KN010
            };
            Analytics.TrackPage("Jaaroverzicht");
            var page = new GenericPopupPage(model);
            await PopupNavigation.Instance.PushAsync(page);
        }

        private async Task GetAndShowDeeljaarDetails(SchemaViewEntryTappedParameter deeljaarEntry)
        {
            // The parameter is the sub-year model attached to the ranges in the first two lanes.
            var clickedDeeljaar = (KlantbeeldInstellingDeeljaarModel)deeljaarEntry.Parameter;
            // Sub-years starting in the same month and falling in the same half as the tapped one
            // are shown together in one popup.
            var clickedDeeljaarIsRechterHelft = this.DeeljaarValtInRechterHelft(clickedDeeljaar);
            // Single throws when the child has no organisation with this id or more than one.
            var instelling = this.KlantbeeldKind.Instellingen.Single(x => x.Id.Equals(clickedDeeljaar.Id));

            // Zoek details voor aangeklikt deeljaar
            var deeljaarDetails = instelling.Deeljaren.Where(x =>
                x.IngangsDatum.Month == clickedDeeljaar.IngangsDatum.Date.Month
                && this.DeeljaarValtInRechterHelft(x) == clickedDeeljaarIsRechterHelft
            ).ToList();

            var detailViewModels = new List<DeeljaarDetailViewModel>();

            foreach (var detail in deeljaarDetails)
            {
                // Unlike the schema flag, this does not require Aftoppingstekst to be present.
                var showAftoppingText = detail.AantalUren > detail.AantalUrenAfgetopt || detail.Uurtarief > detail.UurtariefAfgetopt;
                var opvangBeschrijving = OpvangBeschrijvingHelper.BepaalOpvangBeschrijving(instelling.InstellingSoort, detail.OpvangType);
                var model = new DeeljaarDetailViewModel
                {
                    Title = string.Format(Resources.Resources.LA019, detail.IngangsDatum.ToString(GlobalAppSettings.Settings.DateFormat), detail.EindDatum.ToString(GlobalAppSettings.Settings.DateFormat)),
                    SubTitel = $"{string.Format(Resources.Resources.LA020, detail.AantalUren, detail.Uurtarief.ToString("N"), opvangBeschrijving)}",
                    Text = showAftoppingText ? detail.Aftoppingstekst : string.Empty
                };

                // Accessibility text joins title, subtitle and text with ". ".
                model.A11y = model.Title + ". " + model.SubTitel + ". " + model.Text;

                detailViewModels.Add(model);
            }

            var viewModel = new MultiDetailPopupViewModel
            {
                CloseButtonText = Resources.Resources.KN010,
                CloseCommand = new Command(async () =>
                {
                    await PopupNavigation.Instance.PopAllAsync();
                }),
                DeeljarenDetails = detailViewModels,
                IsIconVisible = false
            };

            var page = new MultiDetailPopupPage(viewModel);
            await PopupNavigation.Instance.PushAsync(page);
        }

        /// <summary>
        /// Compares day numbers only: a sub-year starting on day 8 to 31 and ending on day 16 to 31
        /// counts as the right half, so 10 to 31 March gives true and 1 to 31 March gives false.
        /// </summary>
        private bool DeeljaarValtInRechterHelft(KlantbeeldInstellingDeeljaarModel deeljaar)
        {
            return (deeljaar.IngangsDatum.Day >= 8 && deeljaar.IngangsDatum.Day <= 31) && (deeljaar.EindDatum.Day >= 16 && deeljaar.EindDatum.Day <= 31);
        }

        /// <summary>
        /// The type name is parsed back to the enum; a municipal organisation gets LA112, and
        /// unparsable or other values go to the helper.
        /// </summary>
        private string BepaalOpvangBeschrijving(string soortOpvang, string typeOpvang)
        {
            if (Enum.TryParse(soortOpvang, out KlantbeeldInstellingSoort soortEnum) && soortEnum == KlantbeeldInstellingSoort.Gemeente)
            {
                return Resources.Resources.LA112;
            }

            return OpvangBeschrijvingHelper.BepaalOpvangBeschrijving(soortOpvang, typeOpvang);
        }
    }
}
