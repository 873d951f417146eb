/*
 * Body of the daily-task stop call, which carries only the BSN and the end date.
 */
using Newtonsoft.Json;

namespace SELRANEX.Net.Services.Backend.ApiModel.PIM {
    public class StopDagtakenRequest {
        [JsonProperty("bsn")]
        public string BSN { get; set; }

        [JsonProperty("datumIngangEindeDagtaken")]
        public string DatumIngangEindeDagtaken { get; set; }
    }
}
