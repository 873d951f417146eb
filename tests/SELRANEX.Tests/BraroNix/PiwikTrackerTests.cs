using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;
using BraroNix.Analytics;
using BraroNix.Network;
using Newtonsoft.Json.Linq;
using Xunit;

namespace SELRANEX.Tests.BraroNix
{
    [Collection(DeviceCollection.Name)]
    public class PiwikTrackerTests
    {
        readonly BlockingCollection<HttpRequestMessage> _sent = new BlockingCollection<HttpRequestMessage>();
        readonly BlockingCollection<string> _bodies = new BlockingCollection<string>();

        /// <summary>
        /// Each body is added before its request, so once NextRequest has taken a body, a blocking
        /// Take on _sent returns that same request.
        /// </summary>
        void ReceiveRequests() => Network.DefaultHttpClient = new HttpClient(new FakeServer(async request =>
        {
            _bodies.Add(await request.Content.ReadAsStringAsync());
            _sent.Add(request);
            return new HttpResponseMessage(HttpStatusCode.OK);
        }));

        /// <summary>
        /// The one tracking request of the next bulk post, as its query parameters.
        /// </summary>
        NameValueCollection NextRequest()
        {
            Assert.True(_bodies.TryTake(out var body, TimeSpan.FromSeconds(10)));
            // The bulk body is JSON whose "requests" array must hold exactly one query string;
            // Single fails the test if a post batched several.
            return HttpUtility.ParseQueryString((string)JObject.Parse(body)["requests"].Single());
        }

        [Fact]
        public async Task Events_carry_the_site_the_kept_visitor_and_the_visit_count()
        {
            using var device = new TestDevice();
            ReceiveRequests();
            var tracker = new PiwikTracker("7", "https://piwik.test/piwik.php");
            await tracker.InitializeAsync("agent");

            tracker.TrackEvent("Cat", "Act", "Name", 2.5f, new Dictionary<string, string> { ["a"] = "b" }, new Dictionary<int, string> { [3] = "x" });
            var firstEvent = NextRequest();
            var post = _sent.Take();
            Assert.StartsWith("https://piwik.test/piwik.php?rand=", post.RequestUri.ToString());
            Assert.Contains("agent", post.Headers.UserAgent.ToString());
            // The custom-variable dictionary becomes _cvar, numbered from 1, as a name and value
            // pair. Dimension key 3 becomes dimension3. The first event of a fresh install is a
            // new visit with visit count 1.
            Assert.Equal(
                new[] { "7", "1", "Cat", "Act", "Name", "2.5", "1", "1", "{\"1\":[\"a\",\"b\"]}", "x", "1080x2400" },
                new[] { "idsite", "rec", "e_c", "e_a", "e_n", "e_v", "_idvc", "new_visit", "_cvar", "dimension3", "res" }.Select(k => firstEvent[k]));
            Assert.Matches("^[0-9a-f]{16}$", firstEvent["cid"]);

            tracker.TrackEvent(new[] { "Home" }, null, null);
            var page = NextRequest();
            // A page view keeps the visitor id, carries no event category and is not a new visit.
            Assert.Equal(("Home", null, "0", firstEvent["cid"]), (page["action_name"], page["e_c"], page["new_visit"], page["cid"]));

            // The next start of the app is the second visit of the same visitor, until the visitor is reset.
            device.Start();
            ReceiveRequests();
            tracker = new PiwikTracker("7", "https://piwik.test/piwik.php");
            await tracker.InitializeAsync("agent");
            tracker.TrackEvent("Cat", "Act");
            var nextVisit = NextRequest();
            // After the restart the visit count is 2 and the event is a new visit again, while the
            // visitor id and the first-visit timestamp stay the same.
            Assert.Equal(("2", "1", firstEvent["cid"], firstEvent["_idts"]), (nextVisit["_idvc"], nextVisit["new_visit"], nextVisit["cid"], nextVisit["_idts"]));

            await tracker.SetVisitorAsync(true);
            tracker.TrackEvent("Cat", "Act");
            Assert.NotEqual(firstEvent["cid"], NextRequest()["cid"]);
        }
    }
}
