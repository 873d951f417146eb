/*
 * Describes a KinderopvangInstelling. JsonProperty maps its Pascal-case properties to camel-case
 * JSON keys, so renaming a property keeps the wire format unchanged. It shares most fields with
 * Instellingen but adds the datumInschrijving and datumUitschrijving strings and has no hours or
 * hourly price.
 */
using Newtonsoft.Json;

namespace SELRANEX.Net.Services.Backend.ApiModel.KBD
{
    public class KinderopvangInstelling
    {
        [JsonProperty(PropertyName = "idKoi")]
        public string IdKoi { get; set; }

        [JsonProperty(PropertyName = "naam")]
        public string Naam { get; set; }

        [JsonProperty(PropertyName = "straat")]
        public string Straat { get; set; }

        [JsonProperty(PropertyName = "plaats")]
        public string Plaats { get; set; }

        [JsonProperty(PropertyName = "adresBuitenland1")]
        public string AdresBuitenland1 { get; set; }

        [JsonProperty(PropertyName = "adresBuitenland2")]
        public string AdresBuitenland2 { get; set; }

        [JsonProperty(PropertyName = "adresBuitenland3")]
        public string AdresBuitenland3 { get; set; }

        [JsonProperty(PropertyName = "soort")]
        public string Soort { get; set; }

        [JsonProperty(PropertyName = "land")]
        public string Land { get; set; }

        [JsonProperty(PropertyName = "kinderopvangType")]
        public string KinderopvangType { get; set; }

        /// <summary>
        /// An absent key leaves this false, so false does not prove the JSON held the value.
        /// </summary>
        [JsonProperty(PropertyName = "buitenland")]
        public bool Buitenland { get; set; }

        /// <summary>
        /// Both dates stay raw strings that callers must parse. A missing key leaves them null.
        /// </summary>
        [JsonProperty(PropertyName = "datumInschrijving")]
        public string DatumInschrijving { get; set; }

        [JsonProperty(PropertyName = "datumUitschrijving")]
        public string DatumUitschrijving { get; set; }
    }
}
