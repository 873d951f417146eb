/*
 * Holds yes/no facts about the current year's toeslagen and a list of the toeslagen that are
 * running.
 */
using System.Collections.Generic;

namespace SELRANEX.Net.Data.Models.Toeslagen
{
    public class OntvangenToeslagen
    {
        public bool HeeftToeslagDitJaar { get; set; }
        public bool MeldingenInBehandeling { get; set; }
        public bool IsMedebewonerBijHuurtoeslag { get; set; }
        /// <summary>
        /// Not initialised; it is null until assigned.
        /// </summary>
        public List<Enums.Toeslag> LopendeToeslagen { get; set; }
    }
}
