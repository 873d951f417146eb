/*
 * Compares a yearly allowance amount given by the caller with the one now in the customer view,
 * and sets the labels, texts and visibility that the confirmation page binds to. The constructor
 * stores the old amount and sets both labels for the chosen year. It then runs SetNewBedrag, which
 * may overwrite the old label and decides whether the new amount is shown at all. The close
 * command only invokes the finish action given at construction.
 */
using BraroNix.Extensions;
using SELRANEX.Net.Configuration;
using SELRANEX.Net.Data;
using SELRANEX.Net.Resources;
using SELRANEX.Net.Services.Data;
using SELRANEX.Net.View.ViewModels.Framework;
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace SELRANEX.Net.View.ViewModels.Toeslagen.OpvangWijzigen.Samenvatting
{
    public class WijzigingBevestigingViewModel : AbstractViewModel
    {
        #region variables

        /// <summary>
        /// Whole euros, compared for exact equality with the new amount.
        /// </summary>
        int _oudBedrag;
        int _nieuwBedrag;
        private Action _finish;
        #endregion

        public WijzigingBevestigingViewModel(int oudJaarbedrag, Action finish)
        {
            _finish = finish;
            _oudBedrag = oudJaarbedrag;
            // N0 groups thousands by the current culture and drops decimals, e.g. 1234 becomes "€
            // 1.234" under Dutch culture.
            OudBedrag = $"€ {_oudBedrag:N0}";
            OudBedragLabel = String.Format(Resources.Resources.LA256, GlobalAppSettings.Settings.ChosenYear);
            NieuwBedragLabel = String.Format(Resources.Resources.LA257, GlobalAppSettings.Settings.ChosenYear);
            SetNewBedrag();
        }

        #region properties

        private string _oudBedrag1;
        public string OudBedrag
        {
            get { return _oudBedrag1; }
            set
            {
                if (string.Equals(_oudBedrag1, value, StringComparison.Ordinal))
                    return;
                _oudBedrag1 = value;
                // Raised so the combined accessibility text, built from label and amount, is read
                // again.
                OnPropertyChanged("OudBedragA11y");
                OnPropertyChanged("OudBedrag");
            }
        }
        private string _oudBedragLabel;
        public string OudBedragLabel
        {
            get { return _oudBedragLabel; }
            set
            {
                if (string.Equals(_oudBedragLabel, value, StringComparison.Ordinal))
                    return;
                _oudBedragLabel = value;
                OnPropertyChanged("OudBedragA11y");
                OnPropertyChanged("OudBedragLabel");
            }
        }
        /// <summary>
        /// Computed with no backing field. Bindings see it change only through the notifications
        /// its two parts raise.
        /// </summary>
        public string OudBedragA11y
        {
            get { return OudBedragLabel + " " + OudBedrag; }
        }

        private string _nieuwBedrag1;
        public string NieuwBedrag
        {
            get { return _nieuwBedrag1; }
            set
            {
                if (string.Equals(_nieuwBedrag1, value, StringComparison.Ordinal))
                    return;
                _nieuwBedrag1 = value;
                OnPropertyChanged("NieuwBedragA11y");
                OnPropertyChanged("NieuwBedrag");
            }
        }

        private string _nieuwBedragLabel;
        public string NieuwBedragLabel
        {
            get { return _nieuwBedragLabel; }
            set
            {
                if (string.Equals(_nieuwBedragLabel, value, StringComparison.Ordinal))
                    return;
                _nieuwBedragLabel = value;
                OnPropertyChanged("NieuwBedragA11y");
                OnPropertyChanged("NieuwBedragLabel");
            }
        }

        public string NieuwBedragA11y
        {
            get { return NieuwBedragLabel + " " + NieuwBedrag; }
        }

        bool _nieuwBedragVisible;
        public bool NieuwBedragVisible
        {
            get { return _nieuwBedragVisible; }
            set
            {
                if (_nieuwBedragVisible == value)
                    return;
                _nieuwBedragVisible = value;
                OnPropertyChanged("NieuwBedragVisible");
            }
        }

        bool _hasOpenstaandeMeldingen;
        public bool HasOpenstaandeMeldingen
        {
            get { return _hasOpenstaandeMeldingen; }
            set
            {
                if (_hasOpenstaandeMeldingen == value)
                    return;
                _hasOpenstaandeMeldingen = value;
                OnPropertyChanged("HasOpenstaandeMeldingen");
            }
        }
        #endregion

        #region commands

        /// <summary>
        /// Each read builds a new Command. Pressing it only invokes the finish action.
        /// </summary>
        public ICommand SluitenCommand => new Command(obj => { _finish.Invoke(); });
        #endregion

        #region functions

        public async void SetNewBedrag()
        {
            var burger = KlantbeeldService.Instance.Klantbeeld.Burger;

            // Pending reports take precedence: the new amount is replaced by an explanatory text,
            // the comparison is skipped, and the label set by the constructor stays.
            HasOpenstaandeMeldingen= burger.MeldingenInBehandeling;

            if (HasOpenstaandeMeldingen)
            {
                NieuwBedrag = Resources.Resources.LA258;               
                NieuwBedragVisible = true;
            }
            else
            {
                // Read from the general customer view's decision, not from a value passed in.
                _nieuwBedrag = burger.Beschikking.JaarbedragToeslag;

                // Equal amounts hide the new-amount row and switch the old label to the no-change
                // text. For example, 1200 and 1200 end here, while 1200 and 1350 go on to show
                // both.
                if (_nieuwBedrag == _oudBedrag)
                {
                    NieuwBedragVisible = false;
                    OudBedragLabel = String.Format(Resources.Resources.LA260, GlobalAppSettings.Settings.ChosenYear);
                    return;
                }

                // Restores the old-amount text in case an earlier run of this public method
                // switched it to the no-change text. When the value is unchanged, the setter does
                // nothing.
                OudBedragLabel =
                    String.Format(Resources.Resources.LA256, GlobalAppSettings.Settings.ChosenYear);
                NieuwBedrag = $"€ {_nieuwBedrag:N0}";

                NieuwBedragVisible = true;
            }           

            return;
        }

        #endregion

    }
}
