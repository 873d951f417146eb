namespace SELRANEX.Net.View.ViewModels.Toeslagen.KOT.OpvangWijzigen
{
    /// <summary>
    /// One line of a change in the summary: a label with its value, or an info block.
    /// </summary>
    public class WijzigingsRegel
    {
        public string Label { get; set; }

        public string Waarde { get; set; }

        public string InfoBlokTitle { get; set; }

        public string InfoBlokMessage { get; set; }

        public bool IsLastListItem { get; set; }

        /// <summary>
        /// What a screen reader reads for the whole line.
        /// </summary>
        public string A11yLabel => string.IsNullOrEmpty(InfoBlokTitle)
            ? $"{Label} {Waarde}".Trim()
            : $"{InfoBlokTitle} {InfoBlokMessage}".Trim();
    }
}
