/*
 * Collects, for the primary-school change, one answer per provider of the child and a yes/no
 * answer about new care, then passes a list of change items on. The constructor builds one item
 * per provider that ValidationService returns for the start date. The shared selection command
 * sends a tapped option to its provider, or to the new-care question when no provider matches the
 * option's GroupId. Next appends one start item per new provider to the provider items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using SELRANEX.Net.Data.Enums;
using SELRANEX.Net.Data.Models.Toeslagen;
using SELRANEX.Net.Services;
using SELRANEX.Net.View.ViewModels.Framework;
using Xamarin.Forms;

namespace SELRANEX.Net.View.ViewModels.Toeslagen.KOT.OpvangWijzigen.BasisschoolFlow
{
    /// <summary>
    /// First step of the primary-school change: for every provider of the child on the start date
    /// whether it changes or stops, and whether and how many new providers start. Options are
    /// grouped by provider id; the new-care question has no group.
    /// </summary>
    public class SelectOpvangChangeViewModel : AbstractViewModel
    {
        private readonly Action _cancel;
        private readonly Action<List<OpvangChangeSelectorItem>> _next;
        private bool _nieuweOpvangOpvoeren;
        private int? _aantalNieuweOpvangenOpvoeren;

        public SelectOpvangChangeViewModel(KotKlantbeeldKindModel kind, DateTime ingangsDatum, Action cancel, Action<List<OpvangChangeSelectorItem>> next) : base(null)
        {
            _cancel = cancel;
            _next = next;
            // Each option carries the provider id as GroupId, which is how the selection command
            // finds its provider again. The Option values are EditFlow numbers and are cast back
            // to EditFlow when chosen.
            Instellingen = ValidationService.GetInstellingen(kind, ingangsDatum).Select(x => new OpvangChangeSelectorItem
            {
                Title = x.Naam,
                Id = x.Id,
                Opvang = x,
                ChangeOptions = new List<SelectorItemViewModel>
                {
                    new SelectorItemViewModel { Naam = Resources.Resources.LA141, Option = (int)EditFlow.OpvangWijzigen, GroupId = x.Id },
                    new SelectorItemViewModel { Naam = Resources.Resources.LA064, Option = (int)EditFlow.OpvangStoppen, GroupId = x.Id }
                }
            }).ToList();
        }

        public string Title => Resources.Resources.LA141;

        public List<OpvangChangeSelectorItem> Instellingen { get; }

        public string NieuweOpvangTitle => Resources.Resources.LA139;

        public List<SelectorItemViewModel> NieuweOpvangSelectors { get; } = new List<SelectorItemViewModel>
        {
            new SelectorItemViewModel { Naam = Resources.Resources.KN001, Option = 1 },
            new SelectorItemViewModel { Naam = Resources.Resources.KN002, Option = 0 }
        };

        public string AantalOpvangenTitle => "Aantal nieuwe opvangen";

        /// <summary>
        /// Choices for the number of new providers: 1 through 5.
        /// </summary>
        public List<int> AantalOpvangenToevoegen { get; } = Enumerable.Range(1, 5).ToList();

        public bool NieuweOpvangOpvoeren
        {
            get => _nieuweOpvangOpvoeren;
            set
            {
                if (_nieuweOpvangOpvoeren == value) return;
                _nieuweOpvangOpvoeren = value;
                // Raising a change for NextCommand makes the binding fetch a fresh Command, whose
                // can-execute check then sees the new answer.
                OnPropertyChanged(nameof(NextCommand));
                OnPropertyChanged();
            }
        }

        public int? AantalNieuweOpvangenOpvoeren
        {
            get => _aantalNieuweOpvangenOpvoeren;
            set
            {
                if (_aantalNieuweOpvangenOpvoeren == value) return;
                _aantalNieuweOpvangenOpvoeren = value;
                OnPropertyChanged(nameof(NextCommand));
                OnPropertyChanged();
            }
        }

        public ICommand SelectionChangedCommand => new Command<SelectorItemViewModel>(e =>
        {
            // Null means the option belongs to the new-care question, so only those selectors are
            // cleared instead of a provider's options.
            var instelling = Instellingen.Find(x => x.Id == e.GroupId);
            (instelling?.ChangeOptions ?? NieuweOpvangSelectors).ForEach(x => x.Selected = false);
            e.Selected = true;

            if (instelling != null)
                instelling.ChosenFlow = (EditFlow)e.Option;
            else
                NieuweOpvangOpvoeren = e.Option == 1;

            OnPropertyChanged(nameof(NextCommand));
        });

        public ICommand CancelCommand => new Command(() => _cancel());

        /// <summary>
        /// Every provider needs an answer, and so does the new-care question, with a number when
        /// new care starts. Each new provider becomes one item with the start flow.
        /// </summary>
        public ICommand NextCommand => new Command(obj =>
        {
            // A new list, so adding start items leaves Instellingen unchanged, though it holds the
            // same provider items with ChosenFlow already set. Example: two providers and yes with
            // a count of 3 give five items, the last three with OpvangStarten.
            var changes = new List<OpvangChangeSelectorItem>(Instellingen);
            // Value is read only when new care is chosen, and the can-execute check requires a
            // count in that case.
            for (var i = 0; i < (NieuweOpvangOpvoeren ? AantalNieuweOpvangenOpvoeren.Value : 0); i++)
            {
                changes.Add(new OpvangChangeSelectorItem { ChosenFlow = EditFlow.OpvangStarten });
            }

            _next(changes);
        }, obj => Instellingen.All(x => x.ChangeOptions.Any(o => o.Selected))
                  && NieuweOpvangSelectors.Any(x => x.Selected)
                  && (!NieuweOpvangOpvoeren || AantalNieuweOpvangenOpvoeren.HasValue));
    }
}
