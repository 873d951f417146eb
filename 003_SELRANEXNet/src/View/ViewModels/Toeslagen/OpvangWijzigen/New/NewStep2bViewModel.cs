/*
 * Drives a two-option question shown after a new care location has been entered. In the
 * GaatNaarBasisschool flow the question text is formatted with the child's name; in other flows a
 * fixed resource string is used. Choosing an option clears the others, so at most one stays
 * selected. The next command is executable once an option is selected, and it tells the step2bNext
 * callback whether the first option is the chosen one. Cancel forwards to the supplied cancel
 * action.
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

namespace SELRANEX.Net.View.ViewModels.Toeslagen.OpvangWijzigen.New
{
    class NewStep2bViewModel : AbstractViewModel
    {
        private Action _cancel;
        private Action<bool> _step2bNext;
        private EditFlow _flow;
        private string _naam;

        /// <summary>
        /// The next command reports true only for the first item (Option 1), so the order of this
        /// list decides what the callback receives.
        /// </summary>
        List<SelectorItemViewModel> _selectorOptions = new List<SelectorItemViewModel>
        {
            new SelectorItemViewModel { Naam = Resources.Resources.KN001, Option = 1 },
            new SelectorItemViewModel { Naam = Resources.Resources.KN002, Option = 2 }
        };

        public NewStep2bViewModel(Action cancel, Action<bool> step2bNext, string naam, EditFlow flow)
        {
            _cancel = cancel;
            _step2bNext = step2bNext;
            _naam = naam;
            _flow = flow;
            YesNoQuestion = _flow == EditFlow.GaatNaarBasisschool ? string.Format(Resources.Resources.LA146, _naam) : Resources.Resources.LA145;
        }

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
                // Each command getter builds a new Command, so these notifications make bindings
                // pick up commands that work on the new list.
                OnPropertyChanged(nameof(SelectionChangedCommand));
                OnPropertyChanged(nameof(Step2bNextCommand));
                OnPropertyChanged(nameof(SelectorOptions));
            }
        }

        public string Title => Resources.Resources.LA139;

        private string _yesNoQuestion;
        public string YesNoQuestion
        {
            get => _yesNoQuestion;
            set
            {
                if (string.Equals(_yesNoQuestion, value, StringComparison.Ordinal))
                {
                    return;
                }
                _yesNoQuestion = value;
                OnPropertyChanged(nameof(YesNoQuestion));
            }
        }

        public ICommand SelectionChangedCommand
        {
            get
            {
                return new Command<SelectorItemViewModel>(e =>
                {
                    // Analytics is recorded only outside the GaatNaarBasisschool flow, with the
                    // tapped option's name as the value.
                    if (_flow != EditFlow.GaatNaarBasisschool)
                    {
                        Analytics.TrackEvent("RadioButtons", "StopNaEinddatumDefinitief?",e.Naam);
                    }

                    // Clearing every item before selecting the tapped one gives radio-button
                    // behaviour; tapping the selected item again leaves it selected.
                    SelectorOptions.ForEach(x => x.Selected = false);
                    e.Selected = true;
                    OnPropertyChanged(nameof(Step2bNextCommand));
                });
            }
        }

        public ICommand CancelCommand
        {
            get
            {
                return new Command(obj =>
                {
                    _cancel.Invoke();
                });
            }
        }

        public ICommand Step2bNextCommand
        {
            get
            {
                return new Command(obj =>
                {
                    // True when the first option is selected, false otherwise; CanExecute requires
                    // some option to be selected.
                    _step2bNext.Invoke(SelectorOptions[0].Selected);
                },
                Step2bNextCommandCanExecute);
            }
        }

        private bool Step2bNextCommandCanExecute(object arg) => SelectorOptions.Any(x => x.Selected);
    }
}
