/*
 * Lists the providers that ValidationService returns for the child on the start date as selectable
 * items, and toggles an item on each tap. Next stays disabled until at least one item is selected.
 * It then hands the matching full provider models, not the selector items, to the completion
 * callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using SELRANEX.Net.Data.Models.Toeslagen;
using SELRANEX.Net.Services;
using Xamarin.Forms;

namespace SELRANEX.Net.View.ViewModels.Toeslagen.KOT.OpvangWijzigen.Stop
{
    /// <summary>
    /// First stop step: the providers of the child on the start date, of which the parent selects
    /// one or more. A single provider is preselected.
    /// </summary>
    public class StopStep1ViewModel : EditBaseViewModel
    {
        private readonly List<KotKlantbeeldInstellingModel> _opvangen;
        private readonly Action<List<KotKlantbeeldInstellingModel>> _completedAction;

        public StopStep1ViewModel(KotKlantbeeldKindModel kind, DateTime ingangsDatum,
            Action<List<KotKlantbeeldInstellingModel>> completedAction, Action cancelAction) : base(kind, cancelAction)
        {
            _completedAction = completedAction;
            _opvangen = ValidationService.GetInstellingen(kind, ingangsDatum);
            // The items carry only name and id, so Next maps selections back to the models by Id;
            // two models sharing an id would both be returned.
            Step1SelectorOptions = _opvangen.Select(x => new OpvangOrganisatieSelectorItem { Naam = x.Naam, Id = x.Id }).ToList();

            if (Step1SelectorOptions.Count == 1)
            {
                Step1SelectorOptions[0].Selected = true;
            }
        }

        public string Title => Resources.Resources.LA064;

        public string Vraag => Resources.Resources.LA049;

        public List<OpvangOrganisatieSelectorItem> Step1SelectorOptions { get; }

        public ICommand SelectionChangedCommand => new Command<OpvangOrganisatieSelectorItem>(e =>
        {
            e.Selected = !e.Selected;
            // Raising a change for the command property makes the view read the getter again. That
            // builds a new Command, so whether Next is enabled is evaluated anew.
            OnPropertyChanged(nameof(Step1NextCommand));
        });

        /// <summary>
        /// The result keeps the order of _opvangen, not the order of tapping. For example, with A
        /// (id 1) and B (id 2) and only B selected, the callback gets a list holding just B's
        /// model.
        /// </summary>
        public ICommand Step1NextCommand => new Command(
            obj => _completedAction(_opvangen.Where(x => Step1SelectorOptions.Any(o => o.Selected && o.Id == x.Id)).ToList()),
            obj => Step1SelectorOptions.Any(x => x.Selected));
    }
}
