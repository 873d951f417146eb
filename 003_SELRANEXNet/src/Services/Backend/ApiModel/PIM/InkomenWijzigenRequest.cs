/*
 * Newtonsoft.Json request body carrying a BSN, a year and an inkomen value.
 */
using Newtonsoft.Json;

namespace SELRANEX.Net.Services.Backend.ApiModel.PIM {
    public class InkomenWijzigenRequest {
        [JsonProperty("bsn")]
        public string BSN { get; set; }

        [JsonProperty("jaar")]
        public int Jaar { get; set; }

        /// <summary>
        /// An int holds only whole numbers, so fractional amounts cannot be sent.
        /// </summary>
        [JsonProperty("inkomen")]
        public int Inkomen { get; set; }
    }
}
