/*
 * Offers a single-choice list that holds the logged-in citizen and the other people from an income
 * model, all tagged with the same year. It passes the chosen Selector to the completion action.
 * SelectionChangedCommand marks one item and stores it in SelectedSelector, whose setter re-raises
 * Volgende so the next button's CanExecute is checked again. Annuleren runs the cancel action as
 * given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using SELRANEX.Net.Configuration;
using SELRANEX.Net.Data.Entities;
using SELRANEX.Net.Data.Models.Toeslagen;
using SELRANEX.Net.Helpers;
using SELRANEX.Net.Resources;
using SELRANEX.Net.Services.Data;
using SELRANEX.Net.View.ViewModels.Framework;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace SELRANEX.Net.View.ViewModels.Inkomen
{
    public class InkomenWijzigenViewModel : AbstractViewModel
    {
        /// <summary>
        /// Callbacks supplied by the caller; InkomenWijzigenController passes PersonSelected and
        /// its flow's cancel action.
        /// </summary>
        private readonly Action<Selector> _completedAction;
        private readonly Action _cancelAction;
        private int _year;
        private InkomensModel _inkomenModel;
        private Selector _selectedSelector;
        private List<Selector> _persoonSelector;
        private string _pageTitle;
        
        public InkomenWijzigenViewModel(int year, InkomensModel inkomensModel, Action<Selector> completedAction, Action cancelAction)
        {
            _completedAction = completedAction;
            _cancelAction = cancelAction;
            _year = year;
            _inkomenModel = inkomensModel;
            PageTitle = Resources.Resources.LA069;
            FillPersonList(_year);
        }

        public Selector SelectedSelector
        {
            get => _selectedSelector;
            set
            {
                if (Equals(_selectedSelector, value))
                    return;
                _selectedSelector = value;
                // Volgende is a new Command on each read, so raising its name makes the view fetch
                // an instance whose CanExecute sees the new selection.
                OnPropertyChanged(nameof(Volgende));
                OnPropertyChanged(nameof(SelectedSelector));
            }
        }

        public List<Selector> PersoonSelector
        {
            get => _persoonSelector;
            set
            {
                if (Equals(_persoonSelector, value))
                    return;
                _persoonSelector = value;
                OnPropertyChanged(nameof(SelectionChangedCommand));
                OnPropertyChanged(nameof(Volgende));
                OnPropertyChanged(nameof(PersoonSelector));
            }
        }

        public string PageTitle
        {
            get => _pageTitle;
            private set
            {
                if (string.Equals(_pageTitle, value, StringComparison.Ordinal))
                    return;
                _pageTitle = value;
                OnPropertyChanged(nameof(PageTitle));
            }
        }

        public ICommand SelectionChangedCommand => new Command<Selector>(e =>
        {
            // Clearing every flag before marking the tapped item leaves only that item selected,
            // and Volgende then looks it up by that flag.
            PersoonSelector.ForEach(x => { x.Selected = false; });
            e.Selected = true;
            SelectedSelector = e;
        });
        
        public ICommand Annuleren => new Command(() =>
        {
            _cancelAction();
        });

        /// <summary>
        /// Enabled once SelectedSelector is set. It passes the item found by its Selected flag,
        /// which after SelectionChangedCommand is the same object.
        /// </summary>
        public ICommand Volgende => new Command(obj =>
        {
            var selectedPerson = PersoonSelector.Find(x => x.Selected);
            _completedAction(selectedPerson);
        }, arg => SelectedSelector != null);

        /// <summary>
        /// Builds the list in a fixed order: the logged-in citizen, then the on-date people, then
        /// the rest, each starting unselected. Example: a citizen with one on-date person and two
        /// other people gives four selectors, with the citizen at index 0.
        /// </summary>
        private void FillPersonList(int year)
        {
            var ingelogdeBurger = _inkomenModel.IngelogdeBurger;
            var personenOpPeildatum = _inkomenModel.BetrokkenenOpPeildatum;
            var personenNietOpPeildatum = _inkomenModel.BetrokkenenNietOpPeildatum;

            PersoonSelector = new List<Selector>
            {
                new Selector
                {
                    // The citizen entry uses the same resource text for Naam and NaamMetBsn, so no
                    // BSN is shown for it. The other entries show the name followed by the
                    // StarredBSN form in parentheses.
                    Selected = false,
                    Naam = Resources.Resources.LA099,
                    NaamMetBsn = Resources.Resources.LA099,
                    BSN = ingelogdeBurger.BSN,
                    Jaar = year
                }
            };

            // A null or empty list adds nothing, so the citizen entry alone is a valid list.
            if (personenOpPeildatum != null && personenOpPeildatum.Any())
            {
                PersoonSelector.AddRange(personenOpPeildatum.Select(x => new Selector
                {
                    Selected = false,
                    Naam = x.VolledigeNaam,
                    NaamMetBsn = x.VolledigeNaam + "  ( " + x.BSN.StarredBSN() + " )",
                    BSN = x.BSN,
                    Jaar = year
                }));

            }

            if (personenNietOpPeildatum != null && personenNietOpPeildatum.Any())
            {
                PersoonSelector.AddRange(personenNietOpPeildatum.Select(x => new Selector
                {
                    Selected = false,
                    Naam = x.VolledigeNaam,
                    NaamMetBsn = x.VolledigeNaam + "  ( " + x.BSN.StarredBSN() + " )",
                    BSN = x.BSN,
                    Jaar = year
                }));
            }
        }
    }
}
