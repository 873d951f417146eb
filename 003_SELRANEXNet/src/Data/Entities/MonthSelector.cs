using SELRANEX.Net.Services.Klantbeeld;
using SELRANEX.Net.View.ViewModels.Toeslagen.OpvangWijzigen;

namespace SELRANEX.Net.Data.Entities
{
    /// <summary>
    /// A month to choose in the advice flow, with its text and the difference in hours shown.
    /// </summary>
    public class MonthSelector : SelectorItemViewModelBase<Month>
    {
        public Month Month
        {
            get => Option;
            set => Option = value;
        }

        public string Text { get; set; }

        public string Difference { get; set; }
    }
}
