/*
 * Drives one yes/no step of the target-group flow. The constructor chooses the title, the question
 * and the analytics label from the step. The two options act as radio buttons, so picking one
 * clears the other. Next reports to the completion callback whether yes was chosen, and it cannot
 * run until a choice is made.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using BraroNix.Analytics;
using SELRANEX.Net.Data.Entities;
using SELRANEX.Net.Data.Enums;
using SELRANEX.Net.Services.Data;
using SELRANEX.Net.View.ViewModels.Framework;
using SELRANEX.Net.View.ViewModels.Toeslagen;
using Xamarin.Forms;

namespace SELRANEX.Net.View.ViewModels.DoelgroepStatus
{
    /// <summary>
    /// A yes/no question of the target-group change: does the person work, or did the income
    /// change.
    /// </summary>
    public class DoelgroepJaNeeVraagViewModel : AbstractViewModel
    {
        private readonly Action<bool> _completedAction;
        private readonly Action _cancelAction;
        private readonly string _analyticsAction;

        public DoelgroepJaNeeVraagViewModel(DoelgroeperSelector doelgroeper, DoelgroepStep step, Action<bool> completedAction, Action cancelAction) : base(null)
        {
            _completedAction = completedAction;
            _cancelAction = cancelAction;

            var isBurger = doelgroeper.BSN.Equals(KotKlantbeeldService.Instance.KotKlantbeeld.Burger.BSN);
            // Any step other than WerkVraag gets the income-change wording.
            if (step == DoelgroepStep.WerkVraag)
            {
                _analyticsAction = "WerktU?";
                PageTitle = Resources.Resources.LA152;
                JaNeeVraag = isBurger ? "Werkt u?" : $"Werkt {doelgroeper.Naam}?";
            }
            else
            {
                _analyticsAction = "InkomenVeranderd?";
                PageTitle = Resources.Resources.LA069;
                JaNeeVraag = isBurger ? "Verandert uw inkomen?" : $"Verandert het inkomen van {doelgroeper.Naam}?";
            }
        }

        public string PageTitle { get; }

        public string JaNeeVraag { get; }

        /// <summary>
        /// Option 1 means yes and 0 means no; Volgende compares with 1, so these values must stay
        /// in step with it.
        /// </summary>
        public List<SelectorItemViewModel> YesNoOptions { get; } = new List<SelectorItemViewModel>
        {
            new SelectorItemViewModel { Naam = Resources.Resources.KN001, Option = 1 },
            new SelectorItemViewModel { Naam = Resources.Resources.KN002, Option = 0 }
        };

        public ICommand SelectionChangedCommand => new Command<SelectorItemViewModel>(e =>
        {
            Analytics.TrackEvent("RadioButtons", _analyticsAction, e.Naam);
            // Clearing every item before setting the chosen one keeps at most one item selected,
            // which the Find in Volgende relies on.
            YesNoOptions.ForEach(x => x.Selected = false);
            e.Selected = true;
            // Volgende is a computed property that returns a new command, so this notification
            // makes the view pick up a command whose CanExecute now sees the selection.
            OnPropertyChanged(nameof(Volgende));
        });

        public ICommand Annuleren => new Command(() => _cancelAction());

        public ICommand Volgende => new Command(obj => _completedAction(YesNoOptions.Find(x => x.Selected).Option == 1),
            arg => YesNoOptions.Any(x => x.Selected));
    }
}
