using System;
using System.Collections.Generic;
using SELRANEX.Net.Data.Enums;
using SELRANEX.Net.View.ViewModels.Framework;

namespace SELRANEX.Net.View.ViewModels.Toeslagen.KOT.Adviseringen
{
    /// <summary>
    /// Hours came from a provider that is not in the allowance: did the user forget to report it,
    /// or does the user not know it?
    /// </summary>
    public class NewLrkSituationViewModel : AdviesKeuzeViewModel<SelectorEnumViewModel<NewLrkSelectorItem>, NewLrkSelectorItem>
    {
        public NewLrkSituationViewModel(Action<SelectorEnumViewModel<NewLrkSelectorItem>> optionSelected, Action cancelAction)
            : base(new List<SelectorEnumViewModel<NewLrkSelectorItem>>
                   {
                       new SelectorEnumViewModel<NewLrkSelectorItem> { Option = NewLrkSelectorItem.Forgotten, Naam = "Ik ben vergeten deze opvang door te geven" },
                       new SelectorEnumViewModel<NewLrkSelectorItem> { Option = NewLrkSelectorItem.UnknownLrk, Naam = "Ik ken deze opvang niet" }
                   }, optionSelected, cancelAction)
        {
        }

        public List<SelectorEnumViewModel<NewLrkSelectorItem>> Options => Keuzes;
    }
}
