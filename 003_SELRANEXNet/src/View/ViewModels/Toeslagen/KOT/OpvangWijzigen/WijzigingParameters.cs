using System;
using System.Collections.Generic;
using SELRANEX.Net.Data.Enums;
using SELRANEX.Net.Data.Models.Toeslagen;

namespace SELRANEX.Net.View.ViewModels.Toeslagen.KOT.OpvangWijzigen
{
    /// <summary>
    /// What one step of a childcare change gets from its controller: the child, the queue of
    /// providers (id, name) still to change, the position in it and the parts done so far.
    /// </summary>
    public class WijzigingParameters
    {
        public KotKlantbeeldKindModel Kind { get; set; }

        public int ChangeCount { get; set; }

        public Queue<KeyValuePair<string, string>> ChangeQueue { get; set; }

        public DateTime DatumIngang { get; set; }

        public DateTime? DatumEinde { get; set; }

        /// <summary>
        /// Hours per month proposed by an action message; null or empty when there is none.
        /// </summary>
        public string VoorstelUrenOpvang { get; set; }

        /// <summary>
        /// 1-based number of the provider being changed.
        /// </summary>
        public int Index { get; set; }

        public List<DeelWijzigingViewModel> CompletedChanges { get; set; }

        public Action CancelAction { get; set; }

        /// <summary>
        /// Called with the index and the parts done when the step is finished.
        /// </summary>
        public Action<int, List<DeelWijzigingViewModel>> CompletedAction { get; set; }

        public EditFlow Flow { get; set; }
    }
}
