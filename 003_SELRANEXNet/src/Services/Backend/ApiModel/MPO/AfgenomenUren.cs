/*
 * Json.NET model of the reported-hours answer, in nested lists: a year holds children identified
 * by BSN, each child holds its institutions identified by idKoi, and each institution holds
 * monthly entries. Each monthly entry carries the hours, the average hourly rate, the childcare
 * type and the contract dates.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace SELRANEX.Net.Services.Backend.ApiModel.MPO
{
    /// <summary>
    /// The hours per child, institution and month of one year, up to the last month received.
    /// </summary>
    public class AfgenomenUren
    {
        /// <summary>
        /// Stays 0 when the property is absent from the JSON, because Json.NET leaves unmatched
        /// members at their default.
        /// </summary>
        [JsonProperty("laatstOntvangenMaandnummer")]
        public int LaatstOntvangenMaandnummer { get; set; }

        [JsonProperty("kinderen")]
        public List<AfgenomenUren_Kinderen> Kinderen { get; set; }
    }

    public class AfgenomenUren_Kinderen
    {
        [JsonProperty("bsn")]
        public string Bsn { get; set; }

        [JsonProperty("instellingen")]
        public List<AfgenomenUren_Instellingen> Instellingen { get; set; }
    }

    public class AfgenomenUren_Instellingen
    {
        [JsonProperty("idKoi")]
        public string IdKoi { get; set; }

        [JsonProperty("jaaroverzicht")]
        public List<AfgenomenUren_Jaaroverzicht> Jaaroverzicht { get; set; }
    }

    public class AfgenomenUren_Jaaroverzicht
    {
        [JsonProperty("maandnummer")]
        public int Maandnummer { get; set; }

        [JsonProperty("afgenomenOpvanguren")]
        public double AfgenomenOpvanguren { get; set; }

        [JsonProperty("gemiddeldUurtarief")]
        public double GemiddeldUurtarief { get; set; }

        /// <summary>
        /// With no converter attribute, Json.NET reads this either as the member name or as its
        /// number (DO 0, BSO 1, Onbekend 2).
        /// </summary>
        [JsonProperty("kinderopvangType")]
        public AfgenomenUren_JaaroverzichtKinderopvangType KinderopvangType { get; set; }

        /// <summary>
        /// Both contract dates stay raw strings; this model neither parses nor checks them.
        /// </summary>
        [JsonProperty("ingangsdatumContract")]
        public string IngangsdatumContract { get; set; }

        [JsonProperty("einddatumContract")]
        public string EinddatumContract { get; set; }
    }

    public enum AfgenomenUren_JaaroverzichtKinderopvangType
    {
        DO,
        BSO,
        Onbekend
    }
}
