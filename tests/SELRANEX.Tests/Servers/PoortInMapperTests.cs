/*
 * Posts changes to the stub's klantbeeld API and reads them back through later GETs, to check that
 * a change marks a melding as in behandeling and alters the returned data.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SELRANEX.Stubs.Servers;
using Xunit;

namespace SELRANEX.Tests.Servers
{
    public class PoortInMapperTests
    {
        /// <summary>
        /// The base address ends in a slash, so relative paths such as "inkomen" are appended to
        /// the scenario's KBD path.
        /// </summary>
        const string Kbd = "SELRANEX/demo.user@example.example/554449201_KOOS_BASIS_01/api/KBD/";

        [Fact]
        public async Task A_change_sent_through_PIM_shows_in_the_next_klantbeeld_read()
        {
            await using var server = await Server.StartAsync();
            using var http = new HttpClient { BaseAddress = new Uri(server.Url + Kbd) };

            // After an income for 2024 is posted, the read for 31 December 2024 shows a pending
            // change and the new amount of 34000.
            Assert.Equal(HttpStatusCode.Created, await Post(http, "inkomen", new { bsn = "554449201", jaar = 2024, inkomen = 34000 }));
            var inkomens = (await Get(http, "inkomens?peildatum=2024-12-31"))["inkomens"];
            Assert.True((bool)inkomens["heeftMeldingenInBehandeling"]);
            Assert.Equal(34000, (int)inkomens["betrokkenenOpPeildatum"][0]["inkomen"]);

            // Daan's daycare stops per 1 June 2025, as the app sends it (dd-MM-yyyy, no end date, zero hours).
            Assert.Equal(HttpStatusCode.Created, await Post(http, "opvang",
                new { aantalUrenOpvang = 0, bsn = "554449225", datumIngang = "01-06-2025", idKoi = "123456789", uurprijs = 0.0 }));
            // The change from 1 June 2025 splits the year: the first part ends on 31 May and still
            // lists Daan, while the second part does not.
            var burger = (await Get(http, "kot?peildatum=01-01-2025"))["burger"];
            var deeljaren = burger["beschikking"]["deeljaren"];
            Assert.True((bool)burger["meldingenInBehandeling"]);
            Assert.Equal("2025-05-31", (string)deeljaren[0]["datumEinde"]);
            Assert.Contains(deeljaren[0]["lasten"], l => (string)l["kind"]["bsn"] == "554449225");
            Assert.DoesNotContain(deeljaren[1]["lasten"], l => (string)l["kind"]["bsn"] == "554449225");

            // A year without a change has no melding in behandeling.
            var ontvangen = await Get(http, "ontvangentoeslagen?peildatum=2023-06-01");
            Assert.False((bool)ontvangen["burgerToeslagenInfo"]["heeftMeldingenInBehandeling"]);
        }

        /// <summary>
        /// Serialises the body as JSON and returns only the status code.
        /// </summary>
        static async Task<HttpStatusCode> Post(HttpClient http, string path, object body) =>
            (await http.PostAsync(path, new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json"))).StatusCode;

        /// <summary>
        /// GetStringAsync throws on a non-success status, so a failed read stops the test there.
        /// </summary>
        static async Task<JObject> Get(HttpClient http, string path) => JObject.Parse(await http.GetStringAsync(path));
    }
}
