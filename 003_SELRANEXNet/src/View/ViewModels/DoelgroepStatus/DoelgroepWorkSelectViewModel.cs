/*
 * Shows the work-type choice for the person in a doelgroep change and hands the chosen DagtaakType
 * values to the callback it was given. The constructor builds the question text and the option
 * list once. Each tap toggles an item, and Volgende is enabled only while at least one item is
 * selected. Cancelling and completing are left to the two actions passed in by the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using BraroNix.Analytics;
using Xamarin.Forms;
using SELRANEX.Net.Data.Entities;
using SELRANEX.Net.Data.Enums;
using SELRANEX.Net.Resources;
using SELRANEX.Net.Services.Data;
using SELRANEX.Net.View.Pages.HelpPages;
using SELRANEX.Net.View.ViewModels.Framework;
using SELRANEX.Net.View.ViewModels.Toeslagen;

namespace SELRANEX.Net.View.ViewModels.DoelgroepStatus
{
    public class DoelgroepWorkSelectViewModel : AbstractViewModel
    {
        private readonly Action<List<DagtaakType>> _completedAction;
        private readonly Action _cancelAction;
        private DoelgroeperSelector _doelgroeper;
        private string _pageTitle;
        private string _werkVraag;
        private List<SelectorItemViewModel> _dagtaakTypes = new List<SelectorItemViewModel>();

        public string PageTitle
        {
            get => _pageTitle;
            private set
            {
                if (string.Equals(_pageTitle, value, StringComparison.Ordinal)) return;
                _pageTitle = value;
                OnPropertyChanged();
            }
        }

        public string WerkVraag
        {
            get => _werkVraag;
            private set
            {
                if (string.Equals(_werkVraag, value, StringComparison.Ordinal)) return;
                _werkVraag = value;
                OnPropertyChanged();
            }
        }

        public List<SelectorItemViewModel> DagtaakTypes
        {
            get => _dagtaakTypes;
            set
            {
                // Replacing the list also refreshes Volgende, because its enabled state depends on
                // the items in the list.
                if (Equals(_dagtaakTypes, value)) return;
                _dagtaakTypes = value;
                OnPropertyChanged(nameof(Volgende));
                OnPropertyChanged();
            }
        }

        public ICommand SelectionChangedCommand => new Command<SelectorItemViewModel>(ItemClick);
        
        private void ItemClick(SelectorItemViewModel item)
        {
            item.Selected = !item.Selected;
            // Raising a change for Volgende makes the view read that property again and get a new
            // Command, whose can-execute check then looks at the current selection.
            OnPropertyChanged(nameof(Volgende));
        }

        public ICommand Annuleren => new Command(() =>
        {
            _cancelAction();
        });

        /// <summary>
        /// Passes the selected options in list order and converts each stored int back to
        /// DagtaakType. The can-execute check blocks the command while nothing is selected.
        /// </summary>
        public ICommand Volgende => new Command(obj =>
            {
                var optionsChosen = DagtaakTypes
                    .Where(x => x.Selected)
                    .Select(x => (DagtaakType)x.Option)
                    .ToList();

                _completedAction(optionsChosen);
            },
            arg => DagtaakTypes.Any(x => x.Selected));


        /// <summary>
        /// Logs the help event, then opens the help page modally inside its own NavigationPage,
        /// passing the current work question to the help view model.
        /// </summary>
        public ICommand WerkOptiesHelpCommand => new Command(async obj =>
        {
            Analytics.TrackEvent("HelpInfo", "WatVoorWerkDoetU", null);
            await Navigation.PushModalAsync(new NavigationPage(new WerkOptiesHelpPage
            {
                BindingContext = new HelpViewModel(WerkVraag, null)
            }));
        });
        
        public DoelgroepWorkSelectViewModel(DoelgroeperSelector doelgroeper, Action<List<DagtaakType>> completedAction, Action cancelAction) : base(null)
        {
            _completedAction = completedAction;
            _cancelAction = cancelAction;
            _doelgroeper = doelgroeper;

            PageTitle = Resources.Resources.LA152;

            // The citizen is recognised by BSN and is addressed with a fixed text instead of a
            // name.
            var isBurger = _doelgroeper.BSN.Equals(KotKlantbeeldService.Instance.KotKlantbeeld.Burger.BSN);
            var naam = isBurger ? Resources.Resources.LA209 : _doelgroeper.Naam;
            WerkVraag = string.Format(Resources.Resources.LA167, naam);

            FillOptionList(isBurger);
        }

        /// <summary>
        /// The citizen gets three options, plus the partner-business option only when a
        /// toeslagpartner exists. Any other person gets all four options, and each text carries
        /// that person's name.
        /// </summary>
        private void FillOptionList(bool isBurger)
        {
            var toeslagpartner = KotKlantbeeldService.Instance.KotKlantbeeld.Burger.ToeslagPartner;
            var options = new List<SelectorItemViewModel>();

            if (isBurger)
            {
                options.AddRange(new List<SelectorItemViewModel>
                {
                    new SelectorItemViewModel
                    {
                        Naam = Resources.Resources.LA168,
                        Option = (int)DagtaakType.Loondienst
                    },
                    new SelectorItemViewModel
                    {
                        Naam = Resources.Resources.LA169,
                        Option = (int)DagtaakType.OverigWerk
                    },
                    new SelectorItemViewModel
                    {
                        Naam = Resources.Resources.LA170,
                        Option = (int)DagtaakType.Onderneming
                    },
                });

                if (toeslagpartner != null)
                {
                    options.Add(new SelectorItemViewModel
                    {
                        Naam = string.Format(Resources.Resources.LA171, toeslagpartner.VolledigeNaam),
                        Option = (int)DagtaakType.OndernemingToeslagpartner
                    });
                }
            }
            else
            {
                options.AddRange(new List<SelectorItemViewModel>
                {
                    new SelectorItemViewModel
                    {
                        Naam = string.Format(Resources.Resources.LA155, _doelgroeper.Naam),
                        Option = (int)DagtaakType.Loondienst
                    },
                    new SelectorItemViewModel
                    {
                        Naam = string.Format(Resources.Resources.LA156, _doelgroeper.Naam),
                        Option = (int)DagtaakType.OverigWerk
                    },
                    new SelectorItemViewModel
                    {
                        Naam = string.Format(Resources.Resources.LA157, _doelgroeper.Naam),
                        Option = (int)DagtaakType.Onderneming
                    },
                    new SelectorItemViewModel
                    {
                        Naam = string.Format(Resources.Resources.LA158, _doelgroeper.Naam),
                        Option = (int)DagtaakType.OndernemingToeslagpartner
                    },
                });
            }

            // Assigning through the property raises change events for the list and for Volgende.
            DagtaakTypes = options;
        }
    }
}
