/*
 * Per-child cost data within a Deeljaren period. Each Lasten links one Kind to the Instellingen
 * used and to one LastPerOpvangvormEnSoort entry per opvangVorm and instellingsoort. Each figure
 * appears both plainly and in a NietAfgetopt variant, and the indicatie flags accompany them.
 */
namespace SELRANEX.Net.Services.Backend.ApiModel.KBD
{
    using System.Collections.Generic;

    using Newtonsoft.Json;

    public class Kind
    {
        /// <summary>
        /// Held as a string, which keeps any leading zeros.
        /// </summary>
        public string bsn { get; set; }
        public string volledigeNaam { get; set; }
        public string geboortedatum { get; set; }
    }

    public class LastPerOpvangvormEnSoort
    {
        public double gemiddeldeUurprijs { get; set; }
        public double gemiddeldeUurprijsNietAfgetopt { get; set; }
        public bool indicatieGemiddeldeUurprijsAfgetopt { get; set; }
        public bool indicatieTotaalurenOpvangAfgetopt { get; set; }
        public string instellingsoort { get; set; }
        public string opvangVorm { get; set; }
        public int totaalUrenOpvangPerVormEnSoort { get; set; }
        public int totaalUrenOpvangPerVormEnSoortNietAfgetopt { get; set; }
    }

    public class Lasten
    {
        public Kind kind { get; set; }
        public List<Instellingen> instellingen { get; set; }
        public List<LastPerOpvangvormEnSoort> lastPerOpvangvormEnSoort { get; set; }
    }
}
