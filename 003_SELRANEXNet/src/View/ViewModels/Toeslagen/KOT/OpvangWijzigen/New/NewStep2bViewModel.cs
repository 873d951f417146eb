/*
 * Asks a yes/no question as a single-choice selector and reports the answer to the step2bNext
 * callback. The question is LA146 formatted with the child's name in the GaatNaarBasisschool flow,
 * and LA145 in every other flow. Selecting an option clears the other one. Step2bNextCommand runs
 * only once an option is selected, and it passes true exactly when the first option (KN001) is
 * chosen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using BraroNix.Analytics;
using SELRANEX.Net.Data.Enums;
using SELRANEX.Net.Resources;
using SELRANEX.Net.View.ViewModels.Framework;
using Xamarin.Forms;

namespace SELRANEX.Net.View.ViewModels.Toeslagen.KOT.OpvangWijzigen.New
{
    internal class NewStep2bViewModel : AbstractViewModel
    {
        private Action _cancel;
        private Action<bool> _step2bNext;
        private EditFlow _flow;
        private string _naam;
        
        public NewStep2bViewModel(Action cancel, Action<bool> step2bNext, string naam, EditFlow flow) : base(null)
        {
            _cancel = cancel;
            _step2bNext = step2bNext;
            _naam = naam;
            _flow = flow;
            // The question is set once here; the YesNoQuestion setter raises PropertyChanged only
            // when the new text differs by ordinal comparison.
            YesNoQuestion = _flow == EditFlow.GaatNaarBasisschool ? string.Format(Resources.Resources.LA146, _naam) : Resources.Resources.LA145;
        }

        /// <summary>
        /// Option 1 must stay at index 0, because Step2bNextCommand reads the answer from
        /// SelectorOptions[0].
        /// </summary>
        private List<SelectorItemViewModel> _selectorOptions = new List<SelectorItemViewModel>
        {
            new SelectorItemViewModel{ Naam = Resources.Resources.KN001, Option = 1}, 
            new SelectorItemViewModel{ Naam = Resources.Resources.KN002, Option = 2}
        };

        public List<SelectorItemViewModel> SelectorOptions
        {
            get => _selectorOptions;
            set
            {
                if (Equals(_selectorOptions, value))
                {
                    return;
                }
                _selectorOptions = value;
                OnPropertyChanged(nameof(SelectionChangedCommand));
                OnPropertyChanged(nameof(Step2bNextCommand));
                OnPropertyChanged(nameof(SelectorOptions));
            }
        }

        public string Title => Resources.Resources.LA139;

        private string yesNoQuestion;
        public string YesNoQuestion
        {
            get => yesNoQuestion;
            set
            {
                if (string.Equals(yesNoQuestion, value, StringComparison.Ordinal))
                {
                    return;
                }
                yesNoQuestion = value;
                OnPropertyChanged(nameof(YesNoQuestion));
            }
        }
        
        public ICommand SelectionChangedCommand
        {
            get
            {
                return new Command<SelectorItemViewModel>
                (
                    e =>
                    {
                        // The radio-button event is tracked in every flow except
                        // GaatNaarBasisschool, with the tapped option's Naam as its value.
                        if (_flow != EditFlow.GaatNaarBasisschool)
                        {
                            Analytics.TrackEvent("RadioButtons", "StopNaEinddatumDefinitief?", e.Naam, null, null);
                        }
                        
                        // Every option is cleared before the tapped one is set, so at most one
                        // option is selected and a repeated tap keeps it selected instead of
                        // toggling it off.
                        SelectorOptions.ForEach(x => { x.Selected = false; });
                        e.Selected = true;
                        // Re-raising the command property makes the view fetch a new Command,
                        // which re-evaluates Step2bNextCommandCanExecute.
                        OnPropertyChanged(nameof(Step2bNextCommand));
                    }
                );
            }
        }

        public ICommand CancelCommand
        {
            get
            {
                return new Command(delegate(object obj) { _cancel.Invoke(); });
            }
        }
        
        public ICommand Step2bNextCommand
        {
            get
            {
                return new Command
                (
                    execute: delegate(object obj)
                    {
                        // Because the command is enabled only after a selection, false here means
                        // the second option (KN002) was chosen.
                        _step2bNext.Invoke(SelectorOptions[0].Selected);
                    },
                    canExecute: Step2bNextCommandCanExecute
                );
            }
        }

        private bool Step2bNextCommandCanExecute(object? arg) => SelectorOptions.Any(x => x.Selected);
    }
}
