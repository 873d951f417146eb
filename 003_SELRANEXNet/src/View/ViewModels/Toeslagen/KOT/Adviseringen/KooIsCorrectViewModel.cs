using System;
using System.Collections.Generic;
using System.Globalization;
using SELRANEX.Net.Helpers;
using SELRANEX.Net.Services.Klantbeeld;

namespace SELRANEX.Net.View.ViewModels.Toeslagen.KOT.Adviseringen
{
    /// <summary>
    /// The provider's hours are right: take them over for the chosen month (LA310) or change
    /// nothing (LA311). The controller recognises the answer by its text.
    /// </summary>
    public class KooIsCorrectViewModel : AdviesKeuzeViewModel<SelectorItemViewModel, int>
    {
        public KooIsCorrectViewModel(Month chosenYearMonth, Action<SelectorItemViewModel> useKoiDataAction, Action cancelAction)
            : base(new List<SelectorItemViewModel>
                   {
                       new SelectorItemViewModel { Naam = Resources.Resources.LA310, Option = 1 },
                       new SelectorItemViewModel { Naam = Resources.Resources.LA311, Option = 2 }
                   }, useKoiDataAction, cancelAction)
        {
            var maand = CultureInfo.GetCultureInfo("nl-NL").DateTimeFormat.GetMonthName(chosenYearMonth.ToMonthNumber());
            Text = $"Wilt u de uren van de opvang voor {maand} overnemen?";
        }

        public string Text { get; }

        public List<SelectorItemViewModel> Options => Keuzes;
    }
}
