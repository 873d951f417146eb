using SELRANEX.Net.View.ViewModels.Toeslagen.OpvangWijzigen;

namespace SELRANEX.Net.View.ViewModels.Toeslagen.KOT.OpvangWijzigen
{
    /// <summary>
    /// A childcare provider to choose; a disabled one shows why in DisabledText.
    /// </summary>
    public class OpvangOrganisatieSelectorItem : SelectorItemViewModelBase<string>
    {
        public string Id { get; set; }

        public string DisabledText { get; set; }
    }
}
