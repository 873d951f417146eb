namespace SELRANEX.Net.Data.Models
{
    /// <summary>
    /// Identifies the year and the BSN an action message applies to.
    /// </summary>
    public class ActieBerichtParameters
    {
        /// <summary>
        /// Gets or sets what debt year to act on.
        /// </summary>
        public int Jaar { get; set; }
        /// <summary>
        /// Gets or sets for which bsn to act.
        /// </summary>
        public string Bsn { get; set; }
    }
}
