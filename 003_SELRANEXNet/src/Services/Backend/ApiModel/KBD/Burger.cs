/*
 * Extends PersoonDto with the meldingenInBehandeling flag, a Toeslagpartner, a Beschikking and
 * kinderen. It also carries the nullable doelgroepType and the dagtaakTypes list that Aanvrager
 * has.
 */
namespace SELRANEX.Net.Services.Backend.ApiModel.KBD
{
    using System.Collections.Generic;

    using Newtonsoft.Json;

    public class Burger : PersoonDto
    {
        public bool meldingenInBehandeling { get; set; }
        public Toeslagpartner toeslagpartner { get; set; }
        public Beschikking beschikking { get; set; }
        public List<Kind> kinderen { get; set; }
        public int? doelgroepType { get; set; }
        public List<int> dagtaakTypes { get; set; }
    }
}
