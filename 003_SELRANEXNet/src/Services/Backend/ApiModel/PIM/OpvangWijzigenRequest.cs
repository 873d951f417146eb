using Newtonsoft.Json;

namespace SELRANEX.Net.Services.Backend.ApiModel.PIM {
    /// <summary>
    /// Zero hours stops the childcare from DatumIngang on; a null DatumEinde leaves it open.
    /// </summary>
    public class OpvangWijzigenRequest {
        [JsonProperty("aantalUrenOpvang")]
        public int AantalUrenOpvang { get; set; }

        [JsonProperty("bsn")]
        public string BSN { get; set; }

        [JsonProperty("datumIngang")]
        public string DatumIngang { get; set; }

        [JsonProperty("datumEinde")]
        public string DatumEinde { get; set; }

        [JsonProperty("idKoi")]
        public string IdKoi { get; set; }

        [JsonProperty("gaatNaarSchool")]
        public bool? GaatNaarSchool { get; set; }

        [JsonProperty("uurprijs")]
        public double Uurprijs { get; set; }
    }
}
