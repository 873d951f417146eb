/*
 * Builds the first step of editing a child's care: a list of care locations for the ingangsdatum,
 * from which the user picks one or more. The constructor asks ValidationService for the locations.
 * It runs each one through an age check and then a date check. Any location that fails is marked
 * disabled and carries the reason text. Selection state lives on the items themselves. The next
 * command becomes executable once at least one item is selected, and it hands the selected ids and
 * names, in list order, to the completed callback supplied by the caller.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using SELRANEX.Net.Configuration;
using SELRANEX.Net.Data.Enums;
using SELRANEX.Net.Data.Models;
using System.Linq;
using SELRANEX.Net.Services;
using Xamarin.Forms;
using SELRANEX.Net.Data;
using Tuple = System.Tuple;

namespace SELRANEX.Net.View.ViewModels.Toeslagen.OpvangWijzigen.Edit
{
    public class EditStep1ViewModel : EditBaseViewModel
    {
        private readonly KlantbeeldKindModel _lastKinderopvang;
        private readonly DateTime _ingangsDatum;
        private readonly Action<Queue<KeyValuePair<string, string>>> _completedAction;

        public EditStep1ViewModel(KlantbeeldKindModel lastKinderopvang, DateTime ingangsDatum, Action<Queue<KeyValuePair<string, string>>> completedAction, Action cancelAction)
            : base(lastKinderopvang, cancelAction)
        {
            _lastKinderopvang = lastKinderopvang;
            _ingangsDatum = ingangsDatum;
            _completedAction = completedAction;

            //Instellingen
            foreach (var instelling in ValidationService.GetInstellingen(_lastKinderopvang, _ingangsDatum, false,false))
            {
                var item = new OpvangOrganisatieSelectorItem { Naam = instelling.Naam, Id = instelling.Id };
                // A location that fails validation is still listed, only disabled, and
                // DisabledText holds the message of the first check that failed.
                var koiStatus = KoiIsValid(instelling);
                item.Disabled = !koiStatus.Item1;
                item.DisabledText = koiStatus.Item2;
                Step1SelectorOptions.Add(item);
            }

            // With exactly one location, that item is preselected whether or not it is disabled,
            // so the next command can run without a tap.
            if (Step1SelectorOptions.Count == 1)
            {
                Step1SelectorOptions[0].Selected = true;
            }
        }
        public string Title => Resources.Resources.LA141;
        List<OpvangOrganisatieSelectorItem> _step1SelectorOptions = new List<OpvangOrganisatieSelectorItem>();
        public List<OpvangOrganisatieSelectorItem> Step1SelectorOptions
        {
            get => _step1SelectorOptions;
            set
            {
                if (Equals(_step1SelectorOptions, value))
                {
                    return;
                }
                _step1SelectorOptions = value;
                // Because the command getter builds a fresh Command, raising this notification
                // makes bindings fetch one whose CanExecute is evaluated against the new list.
                OnPropertyChanged(nameof(Step1NextCommand));
                OnPropertyChanged(nameof(Step1SelectorOptions));
            }
        }
        
        public ICommand Step1NextCommand
        {
            get
            {
                // A new Command is built on every read; raising PropertyChanged for this property
                // is how the view gets one whose CanExecute reflects the current selection.
                return new Command(obj =>
                {
                    Step1Next();
                },
                    arg => ValidateChosenOption());
            }
        }
        public ICommand SelectionChangedCommand
        {
            get
            {
                return new Command<OpvangOrganisatieSelectorItem>(e =>
                {
                    // Taps on disabled items are ignored; other taps toggle the item, so several
                    // locations can be selected at once.
                    if (!e.Disabled)
                    {
                        e.Selected = !e.Selected;
                        OnPropertyChanged(nameof(Step1NextCommand));
                    }
                });
            }
        }

        private void Step1Next()
        {
            // Each selected item becomes an (Id, Naam) pair, queued in the order the items appear
            // in Step1SelectorOptions.
            var choices = new Queue<KeyValuePair<string, string>>(
                 Step1SelectorOptions
                    .Where(x => x.Selected)
                    .Select(x => new KeyValuePair<string, string>(x.Id, x.Naam))
                    .ToList());

            _completedAction.Invoke(choices);
        }

        private bool ValidateChosenOption()
        {
            // The command reports itself executable only when this finds at least one selected
            // item.
            var chosenOption = Step1SelectorOptions.Where(x => x.Selected).ToList();
            return chosenOption != null && chosenOption.Any();
        }

        private Tuple<bool, string> KoiIsValid(KlantbeeldInstellingModel instelling)
        {
            var leeftijdKindCheck = KoiMatchesLeeftijdKind(instelling);
            // Age is checked first, and the date check runs only when the age check passes, so a
            // location failing both shows the age message.
            return leeftijdKindCheck.Item1 ? KoiDatesAreValid(instelling) : leeftijdKindCheck;
        }

        private Tuple<bool, string> KoiMatchesLeeftijdKind(KlantbeeldInstellingModel instelling)
        {
            // Only the first deeljaar's opvang type is examined, so Deeljaren must hold at least
            // one entry.
            var deeljaar = instelling.Deeljaren[0];
            var ingangsDatum = _ingangsDatum;
            var leeftijdKind = CalculateAge(_lastKinderopvang.Geboortedatum, ingangsDatum);

            // BSO requires at least the minimum age, while dagopvang is refused from the maximum
            // age upward: with a maximum setting of 4, an age of 4 fails and 3 passes.
            if (deeljaar.OpvangType == KlantbeeldKinderopvangType.BuitenschoolseOpvang && leeftijdKind < GlobalAppSettings.Settings.ParametersVoorApp.MinimumLeeftijdKindBSO)
            {
                var message = string.Format(Resources.Resources.FO029, _lastKinderopvang.VolledigeNaam);
                return new Tuple<bool, string>(false, message);
            }
            else if (deeljaar.OpvangType == KlantbeeldKinderopvangType.Dagopvang && leeftijdKind >= GlobalAppSettings.Settings.ParametersVoorApp.MaximumLeeftijdKindDagopvang)
            {
                var message = string.Format(Resources.Resources.FO028, _lastKinderopvang.VolledigeNaam);
                return new Tuple<bool, string>(false, message);
            }

            return new Tuple<bool, string>(true, null);
        }

        private Tuple<bool, string> KoiDatesAreValid(KlantbeeldInstellingModel koi)
        {
            // The ingangsdatum must fall on or after registration; a DatumUitschrijving of
            // DateTime.MinValue counts as no deregistration, so then only this lower bound
            // applies.
            if (_ingangsDatum < koi.DatumInschrijving)
            {
                var message = string.Format(Resources.Resources.FO012, _ingangsDatum.ToString(GlobalAppSettings.Settings.DateFormat));
                return new Tuple<bool, string>(false, message);
            }
            else if (koi.DatumUitschrijving != DateTime.MinValue && _ingangsDatum >= koi.DatumUitschrijving)
            {
                // The deregistration date itself is excluded, because an ingangsdatum equal to it
                // fails the >= test.
                var message = string.Format(Resources.Resources.FO013, _ingangsDatum.ToString(GlobalAppSettings.Settings.DateFormat));
                return new Tuple<bool, string>(false, message);
            }
            return new Tuple<bool, string>(true, null);
        }
    }
}
