/*
 * Builds the list of people whose target-group activity can be stopped from the current customer
 * picture's citizen and benefit partner, then hands the chosen one to the completion callback.
 * Only people who are present and whose target-group type is not Geen are listed, with the citizen
 * first. Selection is exclusive. SelectionChangedCommand clears every item before marking the
 * tapped one, and Volgende is enabled only while one item is selected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using SELRANEX.Net.Data.Entities;
using SELRANEX.Net.Data.Enums;
using SELRANEX.Net.Helpers;
using SELRANEX.Net.Services.Data;
using SELRANEX.Net.View.ViewModels.Framework;
using Xamarin.Forms;

namespace SELRANEX.Net.View.ViewModels.DoelgroepStatus
{
    /// <summary>
    /// Chooses whose target-group activity stops: the citizen or the benefit partner, whoever is in
    /// a target group.
    /// </summary>
    public class DoelgroepPersonSelectViewModel : AbstractViewModel
    {
        private readonly Action<DoelgroeperSelector> _completedAction;
        private readonly Action _cancelAction;

        public DoelgroepPersonSelectViewModel(Action<DoelgroeperSelector> completedAction, Action cancelAction) : base(null)
        {
            _completedAction = completedAction;
            _cancelAction = cancelAction;

            // Burger is dereferenced for its ToeslagPartner, so the customer picture must hold a
            // citizen before this view model is built.
            var burger = KotKlantbeeldService.Instance.KotKlantbeeld.Burger;
            // The citizen is labelled with the fixed resource text and the partner with the name
            // plus the starred BSN. If neither person qualifies, the list is empty and Volgende
            // never becomes enabled.
            PersoonSelector = new[] { burger, burger.ToeslagPartner }
                .Where(x => x != null && x.DoelgroepType != DoelgroepType.Geen)
                .Select(x => new DoelgroeperSelector
                {
                    Naam = x.VolledigeNaam,
                    NaamMetBsn = x == burger ? Resources.Resources.LA099 : x.VolledigeNaam + "  ( " + x.BSN.StarredBSN() + " )",
                    BSN = x.BSN,
                    DoelgroepType = x.DoelgroepType,
                    DagtaakTypes = x.DagtaakTypes
                }).ToList();
        }

        public string PageTitle => Resources.Resources.LA040;

        public List<DoelgroeperSelector> PersoonSelector { get; }

        public ICommand SelectionChangedCommand => new Command<DoelgroeperSelector>(e =>
        {
            PersoonSelector.ForEach(x => x.Selected = false);
            e.Selected = true;
            // Each read of Volgende creates a new Command, so raising its change makes the binding
            // fetch one whose CanExecute sees the new selection.
            OnPropertyChanged(nameof(Volgende));
        });

        public ICommand Annuleren => new Command(() => _cancelAction());

        /// <summary>
        /// Find returns the first selected item, and CanExecute ensures there is one.
        /// </summary>
        public ICommand Volgende => new Command(obj => _completedAction(PersoonSelector.Find(x => x.Selected)),
            arg => PersoonSelector.Any(x => x.Selected));
    }
}
