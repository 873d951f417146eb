/*
 * Newtonsoft.Json request body pairing a BSN with a doelgroep end date, both sent as strings.
 */
using Newtonsoft.Json;

namespace SELRANEX.Net.Services.Backend.ApiModel.PIM {
    public class DoelgroepStoppenRequest {
        [JsonProperty("datumEindeDoelgroep")]
        public string DatumEindeDoelgroep { get; set; }

        [JsonProperty("bsn")]
        public string BSN { get; set; }
    }
}
