/*
 * Lets the user pick one or more childcare institutions for a child, as the first step of an edit
 * flow, and passes the chosen ones on. The constructor gets the institutions from
 * ValidationService for the child and start date and turns each into a selector item. Each item is
 * checked first against the child's age and then against its registration dates, and a failing
 * check disables the item and stores the first failing message. Tapping an enabled item toggles
 * its selection. Step1NextCommand can run once at least one item is selected, and it hands the
 * selected Id/Naam pairs to the completed action in list order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using SELRANEX.Net.Configuration;
using SELRANEX.Net.Data.Enums;
using SELRANEX.Net.Data.Models.Toeslagen;
using SELRANEX.Net.Resources;
using SELRANEX.Net.Services;
using Xamarin.Forms;

namespace SELRANEX.Net.View.ViewModels.Toeslagen.KOT.OpvangWijzigen.Edit
{
    public class EditStep1ViewModel : EditBaseViewModel
    {
        private readonly KotKlantbeeldKindModel _lastKinderopvang;
        private readonly DateTime _ingangsDatum;
        /// <summary>
        /// Receives the selected institutions as a queue of (Id, Naam) pairs; it is invoked only
        /// from Step1Next.
        /// </summary>
        private readonly Action<Queue<KeyValuePair<string, string>>> _completedAction;
        
        public EditStep1ViewModel
        (
            KotKlantbeeldKindModel lastKinderopvang,
            DateTime ingangsDatum,
            Action<Queue<KeyValuePair<string, string>>> completedAction,
            Action cancelAction
        ) : base(lastKinderopvang, cancelAction)
        {
            _lastKinderopvang = lastKinderopvang;
            _ingangsDatum = ingangsDatum;
            _completedAction = completedAction;

            // Items are added to the existing list rather than assigned through
            // Step1SelectorOptions, so the setter's change notifications are not raised during
            // construction.
            IEnumerable<KotKlantbeeldInstellingModel> validKois = ValidationService.GetInstellingen(_lastKinderopvang, _ingangsDatum);
            foreach (KotKlantbeeldInstellingModel instelling in validKois)
            {
                OpvangOrganisatieSelectorItem item = new OpvangOrganisatieSelectorItem{ Naam = instelling.Naam, Id = instelling.Id};
                // A valid institution ends up with Disabled false and DisabledText null; an
                // invalid one carries the message of the first check that failed.
                Tuple<bool, string> validation = KoiIsValid(instelling);
                item.Disabled = !validation.Item1;
                item.DisabledText = validation.Item2;
                Step1SelectorOptions.Add(item);
            }

            // When there is only one provider it is preselected, unless disabled, so Next can be
            // enabled without a tap.
            if (Step1SelectorOptions.Count == 1 && !Step1SelectorOptions[0].Disabled)
            {
                Step1SelectorOptions[0].Selected = true;
            }
        }

        public string Title => Resources.Resources.LA141;
        
        private List<OpvangOrganisatieSelectorItem> _step1SelectorOptions = new List<OpvangOrganisatieSelectorItem>();

        public List<OpvangOrganisatieSelectorItem> Step1SelectorOptions
        {
            get => _step1SelectorOptions;
            set
            {
                // Comparison is by reference, so assigning the same list instance raises nothing;
                // Step1NextCommand is notified so the view fetches a fresh command whose
                // CanExecute sees the new list.
                if (Equals(_step1SelectorOptions, value))
                {
                    return;
                }
                _step1SelectorOptions = value;
                OnPropertyChanged(nameof(Step1NextCommand));
                OnPropertyChanged(nameof(Step1SelectorOptions));
            }
        }

        public ICommand Step1NextCommand
        {
            get
            {
                // A new Command is built on every get, so raising PropertyChanged for
                // Step1NextCommand makes the view re-read it and re-evaluate ValidateChosenOption
                // after selections change.
                return new Command
                (
                    execute: delegate(object obj)
                    {
                        Step1Next();
                    }, canExecute: delegate(object arg)
                    {
                        return ValidateChosenOption();
                    }
                );
            }
        }
        
        /// <summary>
        /// This method is used to select an option on the first selector screen for the edit flow.
        /// </summary>
        public ICommand SelectionChangedCommand
        {
            get
            {
                return new Command<OpvangOrganisatieSelectorItem>
                (
                    e =>
                    {
                        // Taps on disabled items are ignored. Selection toggles, so several
                        // institutions may be selected at once and a second tap deselects.
                        if (e.Disabled == false)
                        {
                            e.Selected = !e.Selected;
                            OnPropertyChanged(nameof(Step1NextCommand));
                        }
                    }
                );
            }
        }

        private void Step1Next()
        {
            // Create queue with Kindercentra
            Queue<KeyValuePair<string, string>> instellingenQueue = new Queue<KeyValuePair<string, string>>(Step1SelectorOptions.Where(x => x.Selected).Select(x => new KeyValuePair<string, string>(x.Id, x.Naam)).ToList());
            _completedAction(instellingenQueue);
        }
        
        private bool ValidateChosenOption()
        {
            // True as soon as one item is selected; disabled items cannot become selected here,
            // because neither the tap handler nor the constructor's preselection selects them.
            List<OpvangOrganisatieSelectorItem> chosenItems = Step1SelectorOptions.Where(x => x.Selected).ToList();
            return chosenItems != null && chosenItems.Any();
        }
        
        /// <summary>
        /// Returns a Tuple containing a boolean (valid or not) and a nullable error message
        /// This message is null when the instelling is a valid Koi.
        /// </summary>
        private Tuple<bool, string> KoiIsValid(KotKlantbeeldInstellingModel instelling)
        {
            // Age is checked before dates, so an institution that fails both shows only the age
            // message.
            Tuple<bool, string> isValidDate = KoiMatchesLeeftijdKind(instelling);
            if (!isValidDate.Item1)
                return isValidDate;
            
            return KoiDatesAreValid(instelling);
        }

        private Tuple<bool, string> KoiMatchesLeeftijdKind(KotKlantbeeldInstellingModel instelling)
        {
            // Only the first entry of Deeljaren decides which opvang type the age rule uses.
            KotKlantbeeldInstellingDeeljaarModel deeljaar = instelling.Deeljaren[0];
            int leeftijdKind = CalculateAge(_lastKinderopvang.Geboortedatum, _ingangsDatum);
            
            // The BSO minimum is inclusive: with MinimumLeeftijdKindBSO 4, an age of 3 disables a
            // BuitenschoolseOpvang institution and an age of 4 passes.
            if (deeljaar.OpvangType == KinderopvangType.BuitenschoolseOpvang
                && leeftijdKind < GlobalAppSettings.Settings.ParametersVoorApp.MinimumLeeftijdKindBSO)
            {
                string message = string.Format(Resources.Resources.FO029, _lastKinderopvang.VolledigeNaam);
                return new Tuple<bool, string>(false, message);
            }

            // The dagopvang maximum is exclusive: with MaximumLeeftijdKindDagopvang 4, an age of 4
            // already disables a Dagopvang institution while an age of 3 passes.
            if (deeljaar.OpvangType == KinderopvangType.Dagopvang
                && leeftijdKind >= GlobalAppSettings.Settings.ParametersVoorApp.MaximumLeeftijdKindDagopvang)
            {
                string message = string.Format(Resources.Resources.FO028, _lastKinderopvang.VolledigeNaam);
                return new Tuple<bool, string>(false, message);
            }
            
            return new Tuple<bool, string>(true, null);
        }

        private Tuple<bool, string> KoiDatesAreValid(KotKlantbeeldInstellingModel koi)
        {
            // Voorkom dat geselecteerde Koi eerder dan inschrijvingsdatum wordt gekozen
            if (_ingangsDatum < koi.DatumInschrijving)
            {
                // The message shows the start date in the configured DateFormat, not the
                // registration date.
                string message = string.Format(Resources.Resources.FO012, _ingangsDatum.ToString(GlobalAppSettings.Settings.DateFormat));
                return new Tuple<bool, string>(false, message);
            }

            // Voorkom dat geselecteerde Koi na uitschrijfdatum wordt gekozen
            if (koi.DatumUitschrijving != DateTime.MinValue && _ingangsDatum >= koi.DatumUitschrijving)
            {
                // A DatumUitschrijving of DateTime.MinValue means there is no deregistration date
                // and the check is skipped. Otherwise a start date on the deregistration day or
                // later fails, and the day before passes.
                string message = string.Format(Resources.Resources.FO013, _ingangsDatum.ToString(GlobalAppSettings.Settings.DateFormat));
                return new Tuple<bool, string>(false, message);
            }
            
            // Reached only when the start date lies on or after DatumInschrijving and before any
            // deregistration date.
            return new Tuple<bool, string>(true, null);
        }
    }
}
