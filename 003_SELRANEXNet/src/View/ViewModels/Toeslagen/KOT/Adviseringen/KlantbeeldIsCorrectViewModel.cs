using System;
using System.Collections.Generic;

namespace SELRANEX.Net.View.ViewModels.Toeslagen.KOT.Adviseringen
{
    /// <summary>
    /// The hours in the allowance are right: has the user talked to the provider about the hours
    /// it delivered? The controller recognises the yes answer by its text (LA314).
    /// </summary>
    public class KlantbeeldIsCorrectViewModel : AdviesKeuzeViewModel<SelectorItemViewModel, int>
    {
        public KlantbeeldIsCorrectViewModel(string chosenInstellingName, Action<SelectorItemViewModel> yesAction, Action cancelAction)
            : base(new List<SelectorItemViewModel>
                   {
                       new SelectorItemViewModel { Naam = Resources.Resources.LA314, Option = 1 },
                       new SelectorItemViewModel { Naam = "Nee, nog niet", Option = 2 }
                   }, yesAction, cancelAction)
        {
            Text = $"Heeft u contact gehad met {chosenInstellingName} over de uren?";
        }

        public string Text { get; }

        public List<SelectorItemViewModel> Options => Keuzes;
    }
}
