/*
 * Body of the daily-task start call: the BSN whose tasks start, the start date as a string, and
 * the task types as codes.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace SELRANEX.Net.Services.Backend.ApiModel.PIM {
    public class StartDagtakenRequest {
        [JsonProperty("bsn")]
        public string BSN { get; set; }

        [JsonProperty("datumIngangDagtaken")]
        public string DatumIngangDagtaken { get; set; }

        /// <summary>
        /// Two-digit codes, e.g. "01".
        /// </summary>
        [JsonProperty("dagtaakTypes")]
        public List<string> DagtaakTypes { get; set; }
    }
}
