/*
 * Supplies three answers to the shared choice logic of AdviesKeuzeViewModel, in this order: the
 * allowance's rounded hours, the provider's rounded hours, and not known. The base class handles
 * selecting, checking for an answer and forwarding. The picked item goes to
 * chosenCorrectHoursOption, and cancelling calls cancelAction.
 */
using System;
using System.Collections.Generic;
using SELRANEX.Net.Data.Enums;
using SELRANEX.Net.Services.Klantbeeld;
using SELRANEX.Net.View.ViewModels.Framework;

namespace SELRANEX.Net.View.ViewModels.Toeslagen.KOT.Adviseringen
{
    /// <summary>
    /// Which hours of the chosen month are right: those in the allowance, those the provider
    /// delivered, or the user does not know.
    /// </summary>
    public class CorrectHoursSelectionViewModel : AdviesKeuzeViewModel<SelectorEnumViewModel<CorrectHoursSelectorItem>, CorrectHoursSelectorItem>
    {
        /// <summary>
        /// Each label joins a resource text and the rounded hours of the chosen month. For example,
        /// the first reads LA276's text, a colon and KlantbeeldRoundedHours.
        /// </summary>
        public CorrectHoursSelectionViewModel(MonthlyKooDifference monthlyKooDifference, AfgenomenUrenKooPeriodeInfo afgenomenUrenKooPeriodeInfo,
                                              Action<SelectorEnumViewModel<CorrectHoursSelectorItem>> chosenCorrectHoursOption, Action cancelAction)
            : base(new List<SelectorEnumViewModel<CorrectHoursSelectorItem>>
                   {
                       new SelectorEnumViewModel<CorrectHoursSelectorItem> { Option = CorrectHoursSelectorItem.BurgerGelijk, Naam = $"{Resources.Resources.LA276}: {monthlyKooDifference.KlantbeeldRoundedHours}" },
                       new SelectorEnumViewModel<CorrectHoursSelectorItem> { Option = CorrectHoursSelectorItem.OpvangGelijk, Naam = $"{Resources.Resources.LA277}: {monthlyKooDifference.KooRoundedHours}" },
                       new SelectorEnumViewModel<CorrectHoursSelectorItem> { Option = CorrectHoursSelectorItem.IDontKnow, Naam = "Ik weet het niet" }
                   }, chosenCorrectHoursOption, cancelAction)
        {
        }

        /// <summary>
        /// Exposes the protected list to the page binding. It is the same instance, so the Selected
        /// and Invalid flags that the base sets show up on the page.
        /// </summary>
        public List<SelectorEnumViewModel<CorrectHoursSelectorItem>> CorrectHoursSelector => Keuzes;
    }
}
