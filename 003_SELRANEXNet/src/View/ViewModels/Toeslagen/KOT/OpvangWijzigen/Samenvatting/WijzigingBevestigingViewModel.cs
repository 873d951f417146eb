/*
 * Fills in the new yearly allowance amounts on a confirmation screen and decides, per amount,
 * whether to show the old amount, the new one or both. The constructor stores the list and the
 * flow and then calls SetNewBedrag. For the default and income flows, SetNewBedrag reads amounts
 * from InkomenService; for every other flow it reads them from KotKlantbeeldService. If the chosen
 * source reports items still in processing, HasOpenstaandeMeldingen is set and the amounts are
 * left as passed in. The close command only invokes the caller's finish action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using SELRANEX.Net.Configuration;
using SELRANEX.Net.Data.Enums;
using SELRANEX.Net.Helpers;
using SELRANEX.Net.Services;
using SELRANEX.Net.Services.Data;
using SELRANEX.Net.View.ViewModels.Framework;
using Xamarin.Forms;

namespace SELRANEX.Net.View.ViewModels.Toeslagen.KOT.OpvangWijzigen.Samenvatting
{
    public class WijzigingBevestigingViewModel : AbstractViewModel
    {
        private readonly Action _finish;
        private readonly EditFlow _flow;
        private bool _hasOpenstaandeMeldingen;
        /// <summary>
        /// SetNewBedrag mutates this list in place by adding a row and changing row properties, so
        /// the list object the caller passed in sees those changes too.
        /// </summary>
        private List<JaarbedragViewModel> _jaarbedragen;

        public WijzigingBevestigingViewModel(List<JaarbedragViewModel> jaarbedragen, Action finish, EditFlow flow) : base(null)
        {
            _finish = finish;
            _flow = flow;
            Jaarbedragen = jaarbedragen;
            // SetNewBedrag contains no await, so it runs to completion before the constructor
            // returns.
            SetNewBedrag();
        }

        /// <summary>
        /// True when the source reports items in processing, or when reading a row's new amount
        /// threw in SetNewBedrag.
        /// </summary>
        public bool HasOpenstaandeMeldingen
        {
            get { return _hasOpenstaandeMeldingen; }
            set
            {
                if (_hasOpenstaandeMeldingen == value) return;
                _hasOpenstaandeMeldingen = value;
                OnPropertyChanged("HasOpenstaandeMeldingen");
            }
        }

        public List<JaarbedragViewModel> Jaarbedragen
        {
            get { return _jaarbedragen; }
            set
            {
                // List equality here is by reference, so assigning the same list object raises no
                // change notification.
                if (Equals(_jaarbedragen, value)) return;
                _jaarbedragen = value;
                OnPropertyChanged("Jaarbedragen");
            }
        }

        /// <summary>
        /// A new Command is built on every read of this property.
        /// </summary>
        public ICommand SluitenCommand => new Command(obj => _finish());

        public async void SetNewBedrag()
        {
            // Only these two flows use InkomenService; any other flow takes the branch below.
            if (_flow == EditFlow.Default || _flow == EditFlow.InkomenWijzigen)
            {
                HasOpenstaandeMeldingen = InkomenService.Instance.Inkomens.MeldingenInBehandeling;
                // Returning early leaves every row's NieuwJaarbedrag and labels unchanged.
                if (HasOpenstaandeMeldingen) return;

                var jaarbedragen = InkomenService.Instance.Inkomens.JaarbedragenToeslagen;
                // A kindgebonden budget row is added only when the list has none and the service
                // holds a value. No OudJaarbedrag is assigned here, so if it stays empty, the row
                // takes the new-amount-only case in the loop below.
                if (!Jaarbedragen.Any(x => x.Toeslag == Toeslag.KindgebondenBudget) && jaarbedragen.KindgebondenBudget.HasValue)
                {
                    Jaarbedragen.Add(new JaarbedragViewModel
                    {
                        Toeslag = Toeslag.KindgebondenBudget,
                        ToeslagString = $"{Toeslag.KindgebondenBudget.ToString().CamelCaseToSentenceCase()} {GlobalAppSettings.Settings.ChosenYear}",
                        NieuwJaarbedrag = jaarbedragen.KindgebondenBudget.Value.ToEuroString(),
                    });
                }


                foreach (var jaarbedrag in Jaarbedragen)
                {
                    try
                    {
                        // Toeslag values not listed here keep the NieuwJaarbedrag they came with.
                        // A listed allowance whose nullable amount has no value throws on .Value,
                        // and the catch below handles it.
                        switch (jaarbedrag.Toeslag)
                        {
                            case Toeslag.Zorgtoeslag:
                                jaarbedrag.NieuwJaarbedrag = jaarbedragen.Zorgtoeslag.Value.ToEuroString();
                                break;
                            case Toeslag.KindgebondenBudget:
                                jaarbedrag.NieuwJaarbedrag = jaarbedragen.KindgebondenBudget.Value.ToEuroString();
                                break;
                            case Toeslag.Huurtoeslag:
                                jaarbedrag.NieuwJaarbedrag = jaarbedragen.Huurtoeslag.Value.ToEuroString();
                                break;
                            case Toeslag.Kinderopvangtoeslag:
                                jaarbedrag.NieuwJaarbedrag = jaarbedragen.Kinderopvangtoeslag.Value.ToEuroString();
                                break;
                        }
                        // Both amounts are compared as formatted text. When they are equal, only
                        // the old amount is shown, with a label that includes the chosen year.
                        if (jaarbedrag.NieuwJaarbedrag == jaarbedrag.OudJaarbedrag)
                        {
                            jaarbedrag.NieuwJaarbedragVisible = false;
                            jaarbedrag.OudJaarbedragLabel = string.Format(Resources.Resources.LA260, GlobalAppSettings.Settings.ChosenYear);
                            continue;
                        }

                        // A kindgebonden budget row with no old amount, such as one added above,
                        // shows only the new amount.
                        if (jaarbedrag.Toeslag == Toeslag.KindgebondenBudget && string.IsNullOrEmpty(jaarbedrag.OudJaarbedrag))
                        {
                            jaarbedrag.OudJaarbedragVisible = false;
                            jaarbedrag.NieuwJaarbedragLabel = Resources.Resources.LA257;
                            jaarbedrag.NieuwJaarbedragVisible = true;

                            continue;
                        }

                        // For any other row, both amounts are shown.
                        jaarbedrag.OudJaarbedragLabel = string.Format(Resources.Resources.LA256, GlobalAppSettings.Settings.ChosenYear);
                        jaarbedrag.NieuwJaarbedragVisible = true;
                    }
                    catch (Exception)
                    {
                        // A failure on one row marks the whole screen as having items in
                        // processing, but the loop still goes on to fill in the rows after it.
                        HasOpenstaandeMeldingen = true;
                        continue;
                    }

                }
            }
            else // KOT KANTLBALD
            {
                // This branch updates only the Kinderopvangtoeslag row; Find returns the first row
                // with that Toeslag.
                HasOpenstaandeMeldingen = KotKlantbeeldService.Instance.KotKlantbeeld.Burger.MeldingenInBehandeling;
                if (HasOpenstaandeMeldingen) return;

                var burgerModel = KotKlantbeeldService.Instance.KotKlantbeeld.Burger;

                //Set Kot jaarbedrag
                var kot = Jaarbedragen.Find(x => x.Toeslag == Toeslag.Kinderopvangtoeslag);
                kot.NieuwJaarbedrag = burgerModel.Beschikking.JaarbedragToeslag.ToEuroString();
                // Uses the same text comparison and labels as the loop above, but without the
                // special case for an empty old amount.
                if (kot.NieuwJaarbedrag == kot.OudJaarbedrag)
                {
                    kot.NieuwJaarbedragVisible = false;
                    kot.OudJaarbedragLabel = string.Format(Resources.Resources.LA260, GlobalAppSettings.Settings.ChosenYear);
                }
                else
                {
                    kot.OudJaarbedragLabel = string.Format(Resources.Resources.LA256, GlobalAppSettings.Settings.ChosenYear);
                    kot.NieuwJaarbedragVisible = true;
                }
            }
        }
    }
}
