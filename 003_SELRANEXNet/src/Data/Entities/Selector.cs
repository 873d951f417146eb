using SELRANEX.Net.View.ViewModels.Toeslagen.OpvangWijzigen;

namespace SELRANEX.Net.Data.Entities
{
    /// <summary>
    /// A person to choose in a change flow, with the year the change is for and, once entered,
    /// the new income.
    /// </summary>
    public class Selector : SelectorItemViewModelBase<string>
    {
        public string NaamMetBsn { get; set; }

        public string BSN { get; set; }

        public int Jaar { get; set; }

        public int? Inkomen { get; set; }
    }
}
