using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;

namespace SELRANEX.Net.View.ViewModels.Toeslagen.KOT.OpvangWijzigen
{
    /// <summary>
    /// One part of a change: the lines shown in the summary and the call that sends it. Result
    /// is set once the server accepted the part, so a retry skips it.
    /// </summary>
    public class DeelWijzigingViewModel
    {
        /// <summary>
        /// Groups the parts that belong to one change.
        /// </summary>
        public Guid ChangeId { get; set; }

        public string Subtitle { get; set; }

        public bool ShowSubtitle => !string.IsNullOrEmpty(Subtitle);

        public List<WijzigingsRegel> Regels { get; set; } = new List<WijzigingsRegel>();

        /// <summary>
        /// Values of the change that later steps read back, such as the provider "Id".
        /// </summary>
        public Dictionary<string, object> Parameters { get; set; } = new Dictionary<string, object>();

        public Func<Task<HttpStatusCode>> SubmitAction { get; set; }

        public bool Result { get; set; }
    }
}
