using System;

namespace SELRANEX.Net.Data.Models
{
    /// <summary>
    /// Parameters for an action message about changing childcare location. Only Einddatum is
    /// nullable; the other dates hold default(DateTime) when unset.
    /// </summary>
    public class ActieBerichtOpvanglocatieWijzigenParameters
    {
        /// <summary>
        /// Gets or sets the <see cref="DateTime" /> of the staring date.
        /// </summary>
        public DateTime Ingangsdatum { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="DateTime" /> of the ending date.
        /// </summary>
        public DateTime? Einddatum { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="DateTime" /> of the taskt city stop date.
        /// </summary>
        public DateTime VoorstelStopDatumHuidigeOpvang { get; set; }

        /// <summary>
        /// Gets or sets the file number of the current child location.
        /// </summary>
        public string HuidigIdKoi { get; set; }

        /// <summary>
        /// Gets or sets the file number of the suggested child location.
        /// </summary>
        public string VoorstelIdKoi { get; set; }

        /// <summary>
        /// Gets or sets a <see cref="bool"/> if the action will take pleace beoutside the NL.
        /// </summary>
        public bool IsBuitenland { get; set; }
    }
}
