using System;
using System.Collections.Generic;
using SELRANEX.Net.Data.Enums;

namespace SELRANEX.Net.Data.Entities
{
    /// <summary>
    /// A person in a target group whose target-group status can be stopped; an action message
    /// may propose the stop date.
    /// </summary>
    public class DoelgroeperSelector : Selector
    {
        public DoelgroepType DoelgroepType { get; set; }

        public List<DagtaakType> DagtaakTypes { get; set; }

        public DateTime? VoorstelStopdatumDoelgroep { get; set; }
    }
}
