/*
 * Holds the stop date for the chosen providers, starting at the change's start date, which is also
 * its minimum. It checks the date against each provider's deregistration date. ValidateInput is
 * the command's enabling check, so every re-evaluation both enables or disables Next and rewrites
 * the error text under the field. Next passes the date to the completion callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using SELRANEX.Net.Data.Models.Toeslagen;
using SELRANEX.Net.Helpers;
using Xamarin.Forms;

namespace SELRANEX.Net.View.ViewModels.Toeslagen.KOT.OpvangWijzigen.Stop
{
    /// <summary>
    /// Second stop step: the date from which the chosen providers stop, at the earliest the start
    /// date of the change. A provider can only be stopped while it is registered.
    /// </summary>
    public class StopStep2ViewModel : EditBaseViewModel
    {
        private readonly List<KotKlantbeeldInstellingModel> _opvangen;
        private readonly Action<DateTime> _completedAction;
        private DateTime? _eindDatum;
        private string _errorText;

        public StopStep2ViewModel(KotKlantbeeldKindModel kind, List<KotKlantbeeldInstellingModel> opvangen, DateTime ingangsDatum,
            Action<DateTime> completedAction, Action cancelAction) : base(kind, cancelAction)
        {
            _opvangen = opvangen;
            _completedAction = completedAction;
            MinEindDatum = ingangsDatum;
            // Starting on the minimum keeps a non-null date in place, so Next can be enabled from
            // the first check unless a provider's deregistration date lies before it.
            EindDatum = ingangsDatum;
        }

        public string Title => Resources.Resources.LA064;

        public string Vraag => Resources.Resources.LA028;

        public DateTime MinEindDatum { get; }

        public DateTime? EindDatum
        {
            get => _eindDatum;
            set
            {
                if (Nullable.Equals(_eindDatum, value))
                {
                    return;
                }

                _eindDatum = value;
                // Raising the command change makes the view fetch a new Command and run
                // ValidateInput again for the new date.
                OnPropertyChanged(nameof(NextCommand));
                OnPropertyChanged(nameof(EindDatum));
            }
        }

        public string ErrorText
        {
            get => _errorText;
            set
            {
                if (string.Equals(_errorText, value, StringComparison.Ordinal))
                {
                    return;
                }

                _errorText = value;
                // ShowErrorText is derived from ErrorText, so it is raised with it.
                OnPropertyChanged(nameof(ShowErrorText));
                OnPropertyChanged(nameof(ErrorText));
            }
        }

        public bool ShowErrorText => !string.IsNullOrEmpty(ErrorText);

        /// <summary>
        /// Execution reads EindDatum.Value; the enabling check returns false for a null date, which
        /// keeps the button disabled in that case.
        /// </summary>
        public ICommand NextCommand => new Command(obj => _completedAction(EindDatum.Value), obj => ValidateInput());

        /// <summary>
        /// Sets the error text as well, so each re-evaluation refreshes the message shown.
        /// </summary>
        public bool ValidateInput()
        {
            // Cleared first so a message left by an earlier date disappears when the new date is
            // valid or merely too early.
            ErrorText = string.Empty;
            // A missing or too-early date only disables Next and shows no message.
            if (EindDatum == null || EindDatum < MinEindDatum)
            {
                return false;
            }

            // The code treats DateTime.MinValue as no deregistration date. With deregistration on
            // 31 March and an end date of 15 April, this fails. An end date equal to the
            // deregistration date passes, because the test is strictly greater.
            if (_opvangen.Any(x => x.DatumUitschrijving != DateTime.MinValue && EindDatum > x.DatumUitschrijving))
            {
                ErrorText = string.Format(Resources.Resources.FO040, EindDatum.Value.ToAppDateFormat());
                return false;
            }

            return true;
        }
    }
}
