/*
 * Turns Piwik events into query strings and posts them as one JSON batch to the Piwik endpoint.
 * The constructor fixes the base URL, the screen resolution read from SystemInfo and a User-Agent
 * header; every send reuses all three. SendAsync maps each event through ConvertEvent and returns
 * whether the POST succeeded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using BraroNix.Extensions;
using BraroNix.Logging;
using Newtonsoft.Json;

namespace BraroNix.Analytics
{
    internal class PiwikDispatcher
    {
        private readonly string _piwikBaseUrl;
        private readonly string _screenSize;
        private readonly Dictionary<string, string> _headers;

        internal PiwikDispatcher(string piwikBaseUrl, string piwikUserAgent)
        {
            _piwikBaseUrl = piwikBaseUrl;
            // Read once at construction; e.g. 1080 and 1920 give res=1080x1920 on every event this
            // dispatcher sends.
            var (item1, item2) = SystemInfo.SystemInfo.ScreenWidthHeight;
            _screenSize = $"{item1}x{item2}";
            _headers = new Dictionary<string, string>
            {
                { "User-Agent", piwikUserAgent }
            };
        }

        private class JsonRequest
        {
            /// <summary>
            /// Serializes as {"requests": [...]}, with one query string per event.
            /// </summary>
            [JsonProperty("requests")]
            public IEnumerable<string> Requests { get; set; }
        }

        internal Task<bool> SendAsync(PiwikEvent singleEvent)
        {
            return SendAsync(new[] {singleEvent});
        }

        internal async Task<bool> SendAsync(IEnumerable<PiwikEvent> events)
        {
            var url = $"{_piwikBaseUrl}?rand={new Random().Next()}"; //trivial cachebuster
            
            // Select is lazy, so ConvertEvent runs only when the request body is enumerated, not
            // on this line.
            var postObject = new JsonRequest { Requests = events.Select(ConvertEvent) };
            var response = await Network.Network.PostAsync<string>(url, postObject, headers: _headers).ConfigureAwait(false);
            // Only the success flag is returned; the response body is discarded.
            return response.IsSuccess;
        }

        private string ConvertEvent(PiwikEvent e)
        {
            // Url falls back to a placeholder, and ActionName parts are joined with spaces, e.g.
            // {"Home","News"} gives action_name=Home News.
            var messageParameters = new Dictionary<string, string>
            {
                {"idsite", e.SiteID},
                {"rec", "1"},
                {"url", e.Url ?? "http://unused"},
                {"action_name", e.ActionName != null ? string.Join(" ", e.ActionName) : string.Empty},
                {"cid", e.Visitor.Id},
                {"apiv", "1"},
                {"_idvc", e.Session.SessionsCount.ToString()},
                {"_viewts", e.Session.LastVisit.ConvertToUnixTime()},
                {"_idts", e.Session.FirstVisit.ConvertToUnixTime()},
                {"res", _screenSize},
                {"h", e.Date.Hour.ToString()},
                {"m", e.Date.Minute.ToString()},
                {"s", e.Date.Second.ToString()},
                {"lang", e.Language},
                {"new_visit", e.IsNewSession ? "1" : "0"},
            };

            // Event fields are added only when a category is present; page views from
            // TrackPageImpl have none and carry only action_name.
            if (!string.IsNullOrEmpty(e.EventCategory))
            {
                messageParameters.Add("e_c", e.EventCategory);
                messageParameters.Add("e_a", e.EventAction);
                messageParameters.Add("e_n", e.EventName);
                messageParameters.Add("e_v", e.EventValue);
            }

            var customParameters = e.CustomParameters ?? new Dictionary<string, string>();
            if (customParameters.Any())
            {
                var cvar = new Dictionary<string, string[]>();
                var count = 0;
                foreach (var parameter in customParameters)
                {
                    // Custom variables are numbered from 1 and capped at five, each key and value
                    // passed through MaxLength(200). For example, seven parameters fill slots 1 to
                    // 5 and log two errors.
                    if (count < 5)
                    {
                        cvar.Add((count + 1).ToString(),
                            new[] { parameter.Key.MaxLength(200), parameter.Value.MaxLength(200) });
                        count++;
                    }
                    else
                    {
                        Logging.Logging.InternalLog(LogLevel.Error,  $"Variable {parameter.Key} not send to Piwik, it exceeds the max. of 5 parameters for this call.");
                    }
                }

                // The slots are sent as JSON under _cvar, shaped like {"1":["key","value"]}.
                messageParameters.Add("_cvar", JsonConvert.SerializeObject(cvar));
            }

            var customDimensions = e.CustomDimensions ?? new Dictionary<int, string>();
            foreach (var dimension in customDimensions)
            {
                // Each dimension key becomes a field name, e.g. key 3 gives dimension3.
                messageParameters.Add($"dimension{dimension.Key}", dimension.Value);
            }

            // Parameters with null values are left out, so an event with a null name omits e_n.
            // The remaining values are URL-encoded, and the string starts with ?.
            return ("?" + string.Join("&", messageParameters.Where(kv => kv.Value != null).Select(kv => kv.Key + "=" + WebUtility.UrlEncode(kv.Value))));
        }
    }
}
