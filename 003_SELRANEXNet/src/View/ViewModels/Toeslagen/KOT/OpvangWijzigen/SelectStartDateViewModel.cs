/*
 * Asks for the start date of a childcare change and checks through ValidationService that the
 * child is entitled on it. Setting the date runs the check at once. The check resets the
 * entitlement and error, and for a date in ChosenYear stores the service's message, with an empty
 * one meaning entitled. From the advice flow, Next opens the new-care controller with the chosen
 * provider and cancelling returns to the year overview. Otherwise Next opens the change-type page
 * and cancelling returns to the childcare overview.
 */
using System;
using System.Windows.Input;
using SELRANEX.Net.Configuration;
using SELRANEX.Net.Data.Enums;
using SELRANEX.Net.Data.Models.Toeslagen;
using SELRANEX.Net.Helpers;
using SELRANEX.Net.Services;
using SELRANEX.Net.View.Pages.Toeslagen.OpvangWijzigen;
using SELRANEX.Net.View.ViewModels.Framework;
using SELRANEX.Net.View.ViewModels.Toeslagen.KOT.OpvangWijzigen.New;
using Xamarin.Forms;

namespace SELRANEX.Net.View.ViewModels.Toeslagen.KOT.OpvangWijzigen
{
    /// <summary>
    /// First step of a childcare change: the date from which it applies. Next is enabled only for a
    /// date within ChosenYear on which the child is entitled. From the advice flow the forgotten
    /// provider is reported as new care; otherwise the kind of change is asked next.
    /// </summary>
    public class SelectStartDateViewModel : AbstractViewModel
    {
        private readonly KotKlantbeeldKindModel _kind;
        private readonly bool _vanuitAdvies;
        private readonly KotKlantbeeldInstellingModel _chosenKlantbeeldInstelling;
        private DateTime? _ingangsdatum;
        private string _errorMessage;
        private bool _isBusy;
        private bool _heeftRechtOpKot;

        public SelectStartDateViewModel(KotKlantbeeldKindModel startDateForEndDate, EditFlow? cancelEditFlow,
            KotKlantbeeldInstellingModel chosenKlantbeeldInstelling = null, KOInstelling instellingUitLevering = null) : base(null)
        {
            _kind = startDateForEndDate;
            // The advice origin is recognised only by this EditFlow value; any other value or null
            // means a normal change.
            _vanuitAdvies = cancelEditFlow == EditFlow.OpvangStartenVanuitAdviesFlow;
            _chosenKlantbeeldInstelling = chosenKlantbeeldInstelling;
        }

        public string Title => _vanuitAdvies ? Resources.Resources.LA139 : Resources.Resources.LA141;

        public string Text => Resources.Resources.LA068;

        public DateTime? IngangsDatum
        {
            get => _ingangsdatum;
            set
            {
                if (_ingangsdatum == value)
                {
                    return;
                }

                _ingangsdatum = value;
                OnPropertyChanged(nameof(NextCommand));
                OnPropertyChanged(nameof(IngangsDatum));
                // The check runs on every date change, and Next stays disabled until it sets
                // HeeftRechtOpKot.
                CheckRechtCommand.Execute(value);
            }
        }

        /// <summary>
        /// The range runs from 1 January to 31 December of ChosenYear. ValidateDate compares
        /// against it, so a date outside that year never reaches the service.
        /// </summary>
        public DateTime? MinDate => new DateTime(GlobalAppSettings.Settings.ChosenYear, 1, 1);

        public DateTime? MaxDate => new DateTime(GlobalAppSettings.Settings.ChosenYear, 12, 31);

        public bool ShowErrorMessage => !string.IsNullOrEmpty(ErrorMessage);

        public string ErrorMessage
        {
            get => _errorMessage;
            set
            {
                if (string.Equals(_errorMessage, value, StringComparison.Ordinal))
                {
                    return;
                }

                _errorMessage = value;
                OnPropertyChanged(nameof(ShowErrorMessage));
                OnPropertyChanged(nameof(ErrorMessage));
            }
        }

        public bool IsBusy
        {
            get => _isBusy;
            private set
            {
                if (_isBusy == value)
                {
                    return;
                }

                _isBusy = value;
                OnPropertyChanged(nameof(IsBusy));
            }
        }

        public bool HeeftRechtOpKot
        {
            get => _heeftRechtOpKot;
            set
            {
                if (_heeftRechtOpKot == value)
                {
                    return;
                }

                _heeftRechtOpKot = value;
                OnPropertyChanged(nameof(NextCommand));
                OnPropertyChanged(nameof(HeeftRechtOpKot));
            }
        }

        public ICommand CheckRechtCommand => new Command(async obj =>
        {
            IsBusy = true;
            // Reset before the check, so Next is disabled and no old message shows while it runs
            // or when the date is out of range.
            HeeftRechtOpKot = false;
            ErrorMessage = string.Empty;

            if (ValidateDate())
            {
                ErrorMessage = await ValidationService.ValideerRechtVoorKindOpDatum(IngangsDatum.Value, _kind);
                // The service's message decides: empty or null means entitled, while any text is
                // shown and keeps Next disabled.
                HeeftRechtOpKot = string.IsNullOrEmpty(ErrorMessage);
            }

            IsBusy = false;
        });

        /// <summary>
        /// Cancelling goes back to where the change was started: the year overview of the advice
        /// flow, or the childcare overview.
        /// </summary>
        public ICommand CancelCommand => new Command(async obj =>
        {
            if (_vanuitAdvies)
                await NavigationHelper.CloseUntilAsync<OpvangJaaroverzichtViewModel>();
            else
                await NavigationHelper.CloseUntilAsync<KotOverzichtViewModel>();
        });

        public ICommand NextCommand => new Command(async obj =>
        {
            var page = _vanuitAdvies
                ? new NieuweOpvangController().Start(_kind, IngangsDatum.Value, null, EditFlow.OpvangStartenVanuitAdviesFlow, _chosenKlantbeeldInstelling)
                : new SelectChangeTypePage { BindingContext = new SelectChangeTypeViewModel(_kind, IngangsDatum.Value) };
            await Navigation.PushAsync(page);
        }, obj => ValidateDate() && HeeftRechtOpKot);

        /// <summary>
        /// A null date or one outside ChosenYear is rejected.
        /// </summary>
        private bool ValidateDate()
        {
            return IngangsDatum != null && IngangsDatum >= MinDate && IngangsDatum <= MaxDate;
        }
    }
}
