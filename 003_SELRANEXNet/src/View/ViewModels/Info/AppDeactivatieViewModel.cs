/*
 * Lets the user pick one of two deactivation options and, after a confirmation dialog, resets and
 * restarts the app. The constructor builds the two selector items with fixed option codes.
 * SelectionChangedCommand marks the tapped item and re-raises NextCommand so its CanExecute is
 * checked again. NextAsync reads the selected item's code and branches on it. The all-devices
 * branch first deletes both server registrations inside a long-running operation scope, but only
 * when the injected service is the concrete AuthenticationService; after that it does the same
 * local reset as the other branch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using BraroNix.Analytics;
using SELRANEX.Net.Resources;
using SELRANEX.Net.Services;
using SELRANEX.Net.Services.Data;
using SELRANEX.Net.View.Pages.Framework;
using SELRANEX.Net.View.ViewModels.Framework;
using SELRANEX.Net.View.ViewModels.Toeslagen;
using Xamarin.Forms;
using AppRegistrationService = SELRANEX.Net.Services.Data.AppRegistrationService;
using IAuthenticationService = SELRANEX.Net.Services.IAuthenticationService;

namespace SELRANEX.Net.View.ViewModels.Info
{
    public class AppDeactivatieViewModel : AbstractViewModel
    {
        private readonly IAuthenticationService _authenticationService;

        /// <summary>
        /// Option codes stored on each SelectorItemViewModel and compared in NextAsync to choose
        /// the branch; within this class they only need to differ from each other.
        /// </summary>
        private const int CurrentAppDelete = 0;
        private const int AllAppsDelete = 1;
        
        private List<SelectorItemViewModel> _selectorOptions;

        public AppDeactivatieViewModel(IAuthenticationService authenticationService)
        {
            _authenticationService = authenticationService;

            // Assigned through the property setter, so the change notifications below fire during
            // construction.
            SelectorOptions = new List<SelectorItemViewModel>
            {
                new SelectorItemViewModel
                {
                    Option = CurrentAppDelete,
                    Naam = Resources.Resources.KN035,
                    Subtekst = Resources.Resources.IN054
                },
                new SelectorItemViewModel
                {
                    Option = AllAppsDelete,
                    Naam = Resources.Resources.KN036,
                    Subtekst = Resources.Resources.IN055
                }
            };
        }

        public List<SelectorItemViewModel> SelectorOptions
        {
            get => _selectorOptions;
            set
            {
                if (Equals(_selectorOptions, value))
                    return;
                _selectorOptions = value;
                // Both commands are created anew on every read, so raising their names makes bound
                // views fetch fresh instances whose CanExecute sees the new list.
                OnPropertyChanged(nameof(NextCommand));
                OnPropertyChanged(nameof(SelectionChangedCommand));
                OnPropertyChanged(nameof(SelectorOptions));
            }
        }

        /// <summary>
        /// Its CanExecute is ValidateChosenOption, so the button is enabled only while an item is
        /// marked Selected.
        /// </summary>
        public ICommand NextCommand => new Command(async obj =>
        {
            await NextAsync();
        }, arg => ValidateChosenOption());

        public ICommand SelectionChangedCommand => new Command<SelectorItemViewModel>(e =>
        {
            // Clearing every flag first leaves the tapped item as the only selected one; raising
            // NextCommand then makes the button re-query ValidateChosenOption.
            SelectorOptions.ForEach(x => { x.Selected = false; });
            e.Selected = true;
            OnPropertyChanged(nameof(NextCommand));
        });

        public bool ValidateChosenOption()
        {
            // Each CanExecute check also resets every item's Invalid flag as a side effect.
            SelectorOptions.ForEach(x => { x.Invalid = false; });
            return SelectorOptions.SingleOrDefault(x => x.Selected) != null;
        }

        private async Task NextAsync()
        {
            var option = SelectorOptions.SingleOrDefault(x => x.Selected);

            if (option.Option == CurrentAppDelete)
            {
                if (await Dialogs.ConfirmAsync(Resources.Resources.IN018, Resources.Resources.IN005,
                    Resources.Resources.KN005, Resources.Resources.KN003))
                {
                    Analytics.TrackEvent("ResetApp", "VerwijderVanDitToestel");
                    await (Application.Current as App).ResetAndRestartAppAsync();
                }
            }
            else if (option.Option == AllAppsDelete)
            {
                if (await Dialogs.ConfirmAsync(Resources.Resources.IN018, Resources.Resources.IN005,
                    Resources.Resources.KN005, Resources.Resources.KN003))
                {
                    // With any other IAuthenticationService implementation the server deletions
                    // are skipped, and only the local reset below runs.
                    if (_authenticationService is AuthenticationService)
                    {
                        // The using scope ends the long-running operation once both deletions and
                        // the tracking call have finished or one of them has thrown; the bar
                        // registration is deleted before the mac registrations.
                        using (await LongRunningOperation.Start())
                        {
                            await SELRANEX.Net.Services.Data.AppRegistrationService.Instance.DeleteBarRegistration();
                            await SELRANEX.Net.Services.Data.AppRegistrationService.Instance.DeleteAllMacRegistrations();
                            Analytics.TrackEvent("ResetApp", "VerwijderVanAlleToestellen");
                        }
                    }

                    // Runs once the user confirms, whether or not the server deletions above took
                    // place.
                    await (Application.Current as App).ResetAndRestartAppAsync();
                }
            }
        }
    }
}
