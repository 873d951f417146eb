// Stands in for every server the app calls: the datalab and gateway backends (Backend.cs), MAC, ANA/DigiD and BAR
// (Mac.cs), the pin server (PinServer.cs), and here MNS (register/deregister, lifecycle update check) and Piwik.
// One ASP.NET Core program on 127.0.0.1. Under SELRANEX_SERVER every host keeps its path, so a call is matched on the
// tail of its path, whatever prefix the settings variant gives it. State lives for the server's run.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace SELRANEX.Stubs.Servers
{
    public sealed class Server : IAsyncDisposable
    {
        static readonly (string Method, Regex Tail, Func<Call, Reply> Handle)[] Routes =
        {
            ("GET", R("/datasets"), Backend.Datasets),
            ("GET", R("/ontvangentoeslagen"), Backend.OntvangenToeslagen),
            ("GET", R("/kot"), Backend.Kot),
            ("GET", R("/huurtoeslag"), Backend.Huurtoeslag),
            ("GET", R("/zorgtoeslag"), Backend.Zorgtoeslag),
            ("GET", R("/kindgebondenbudget"), Backend.Kgb),
            ("GET", R("/inkomens"), Backend.Inkomens),
            ("GET", R("/instellingen/([^/]+)"), Backend.Instelling),
            ("GET", R("/personal-messages"), Backend.Berichten),
            ("GET", R("/personal-messages/(\\d+)"), Backend.Bericht),
            ("PATCH", R("/personal-messages/(\\d+)/mark-as-(read|unread)"), Backend.MarkBericht),
            ("GET", R("(/api/PVA|/parameters)"), Backend.Parameters),
            ("POST", R("/inkomen"), Backend.SetInkomen),
            ("POST", R("/opvang"), Backend.SetOpvang),
            ("POST", R("/doelgroep/stoppen"), Backend.StopDoelgroep),
            ("POST", R("/dagtaken/starten"), Backend.StartDagtaken),
            ("POST", R("/dagtaken/stoppen"), Backend.StopDagtaken),
            ("GET", R("/pilot/deelnemer"), Backend.PilotDeelnemer),
            ("GET", R("/afgenomenuren/(\\d{4})"), Backend.AfgenomenUren),
            ("DELETE", R("/registrations/myself"), Mac.DeleteBarRegistration),
            ("POST", R("/v3/authentication/requestaccesscode"), Mac.RequestAccessCode),
            ("POST", R("/authentication/authenticate"), Mac.Authenticate),
            ("POST", R("/device/StartEnrollment"), Mac.StartEnrollment),
            ("POST", R("/device/DeleteAllRegistrations"), Mac.DeleteAllRegistrations),
            ("GET", R("(/AuthenticatieNaarApp(-UT)?|/api/ANA/openapp)"), Mac.Ana),
            ("POST", R("/api/Registration/Enroll"), PinServer.Enroll),
            ("POST", R("/api/Registration/AddRegistration"), PinServer.AddRegistration),
            ("POST", R("/api/Verify/CheckPincode"), PinServer.CheckPincode),
            ("POST", R("/api/Token/Sign"), PinServer.Sign),
            ("POST", R("/api/Registration/DeleteRegistration"), PinServer.DeleteRegistration),
            ("PUT", R("/api/v3/register/([^/]+)"), MnsRegister),
            ("DELETE", R("/api/v3/register/([^/]+)"), MnsDeregister),
            ("POST", R("/api/v2/lifecycle/updatecheck"), LifecycleUpdateCheck),
            ("POST", R("/piwik\\.php"), Piwik),
        };

        readonly WebApplication _app;

        Server(WebApplication app, State state)
        {
            _app = app;
            State = state;
            Digid = Environment.GetEnvironmentVariable("SELRANEX_DIGID") ?? "demo.user@example.example/554449201_KOOS_BASIS_01";
        }

        /// <summary>The base URL, e.g. http://127.0.0.1:5080/ (the value for SELRANEX_SERVER).</summary>
        public string Url { get; private set; }

        public State State { get; }

        /// <summary>"dataset/scenario" of the person DigiD (ANA) logs in.</summary>
        public string Digid { get; set; }

        /// <summary>When set, each call is written here as "METHOD path -> status".</summary>
        public TextWriter Log { get; set; }

        public static async Task<Server> StartAsync(int port = 0)
        {
            var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.ClearProviders();
            builder.WebHost.UseUrls($"http://127.0.0.1:{port}");
            var app = builder.Build();
            var server = new Server(app, new State(Path.Combine(AppContext.BaseDirectory, "data")));
            app.Run(server.HandleAsync);
            await app.StartAsync();
            var address = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
            server.Url = address.TrimEnd('/') + "/";
            return server;
        }

        public Task StopAsync() => _app.StopAsync();

        public async ValueTask DisposeAsync()
        {
            await _app.StopAsync();
            await _app.DisposeAsync();
        }

        public static async Task Main(string[] args)
        {
            await using var server = await StartAsync(args.Length > 0 ? int.Parse(args[0]) : 5080);
            server.Log = Console.Out;
            Console.WriteLine($"Servers at {server.Url} (SELRANEX_SERVER={server.Url}); DigiD logs in {server.Digid}. Ctrl+C stops.");
            await server._app.WaitForShutdownAsync();
        }

        async Task HandleAsync(HttpContext http)
        {
            string body;
            using (var reader = new StreamReader(http.Request.Body))
            {
                body = await reader.ReadToEndAsync();
            }

            var path = Regex.Replace(http.Request.Path.Value ?? "", "/{2,}", "/").TrimEnd('/');
            var reply = Reply.Code(404);
            foreach (var (method, tail, handle) in Routes)
            {
                var match = tail.Match(path);
                if (!match.Success)
                {
                    continue;
                }

                if (!string.Equals(method, http.Request.Method, StringComparison.OrdinalIgnoreCase))
                {
                    reply = Reply.Code(405);
                    continue;
                }

                var call = new Call { Http = http, Path = path, Match = match, Body = body, State = State, Server = this };
                try
                {
                    lock (State)
                    {
                        reply = handle(call);
                    }
                }
                catch (Refuse refuse)
                {
                    reply = Reply.Code(refuse.Status);
                }
                catch (Exception e) when (e is JsonException || e is FormatException || e is InvalidCastException || e is ArgumentException || e is CryptographicException || e is System.Runtime.Serialization.SerializationException)
                {
                    reply = Reply.Code(400);
                }

                break;
            }

            Log?.WriteLine($"{http.Request.Method} {http.Request.Path}{http.Request.QueryString} -> {reply.Status}");
            http.Response.StatusCode = reply.Status;
            if (reply.Location != null)
            {
                http.Response.Headers.Location = reply.Location;
            }

            if (reply.BacksideOk)
            {
                http.Response.Headers["X-Backside-Transport"] = "OK OK";
            }

            if (reply.Body != null)
            {
                http.Response.ContentType = "application/json; charset=utf-8";
                await http.Response.WriteAsync(reply.Body);
            }
        }

        static Regex R(string tail) => new Regex(tail + "$", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

        // MNS register: PUT {host}api/v3/register/{appId} with RegisterV3Request; kept per app and device token.
        static Reply MnsRegister(Call c)
        {
            var request = c.Json();
            var token = c.Str(request, "DeviceToken") ?? throw new Refuse(400);
            c.State.Mns[c.Match.Groups[1].Value + "/" + token] = request;
            return Reply.Code(200);
        }

        // MNS deregister: DELETE on the same URL with {Type: DeviceToken|Username, Value}.
        static Reply MnsDeregister(Call c)
        {
            var request = c.Json();
            var field = c.Str(request, "Type") == "Username" ? "Username" : "DeviceToken";
            var value = c.Str(request, "Value");
            var gone = c.State.Mns.Where(r => r.Key.StartsWith(c.Match.Groups[1].Value + "/") && c.Str(r.Value, field) == value)
                .Select(r => r.Key).ToList();
            gone.ForEach(key => c.State.Mns.Remove(key));
            return Reply.Code(gone.Count > 0 ? 200 : 404);
        }

        // MNS lifecycle: the version sent is weighed against data/lifecycle.json.
        static Reply LifecycleUpdateCheck(Call c)
        {
            var request = c.Json();
            var config = c.State.Lifecycle;
            var sent = c.Str(request, "applicationVersion");
            var type = "CanIgnore";
            if (config["blacklisted"]?.Any(v => (string)v == sent) == true)
            {
                type = "Blacklisted";
            }
            else if (Version.TryParse(sent, out var version))
            {
                type = version < Version.Parse((string)config["minimumVersion"]) ? "MustUpdate"
                    : version < Version.Parse((string)config["latestVersion"]) ? "CanUpdate" : "CanIgnore";
            }

            return Reply.Json(new { type, latestVersion = (string)config["latestVersion"], message = (string)config["message"] });
        }

        // Piwik: the Matomo bulk request {"requests": ["?idsite=..", ..]}; every request is kept.
        static Reply Piwik(Call c)
        {
            // Xamarin-side apps may also send Matomo single hits as GET requests to piwik.php,
            // which real Matomo accepts, but this stub routes piwik.php only for POST, so such a
            // GET gets 405 here. The POST body must be the bulk JSON with a requests array, or the
            // call gets 400. Real Matomo answers a bulk request with a JSON summary of the hits it
            // tracked; this stub answers a bare 200 with no body.
            var requests = c.Json()["requests"] as JArray ?? throw new Refuse(400);
            c.State.Piwik.AddRange(requests.Select(r => (string)r));
            return Reply.Code(200);
        }
    }

    /// <summary>Everything the servers keep while they run; scenarios are loaded from data/ on first use.</summary>
    public sealed class State
    {
        internal readonly string DataFolder;
        internal readonly byte[] JwtKey = RandomNumberGenerator.GetBytes(32);
        internal readonly RSA PinServerKey = RSA.Create();

        internal State(string dataFolder)
        {
            DataFolder = dataFolder;
            PinServerKey.FromXmlString(File.ReadAllText(Path.Combine(dataFolder, "pinserver-key.xml")));
            Parameters = JToken.Parse(File.ReadAllText(Path.Combine(dataFolder, "parameters.json")));
            Instellingen = Load<List<Instelling>>("instellingen.json");
            Kot = Load<KotTabel>("kot.json");
            Lifecycle = JObject.Parse(File.ReadAllText(Path.Combine(dataFolder, "lifecycle.json")));
        }

        /// <summary>"dataset/scenario" → the person's data with every change received.</summary>
        public Dictionary<string, Scenario> Scenarios { get; } = new Dictionary<string, Scenario>();
        public JToken Parameters { get; }
        public List<Instelling> Instellingen { get; }
        public KotTabel Kot { get; }
        public JObject Lifecycle { get; }
        /// <summary>MAC: AppInstance → enrolled device.</summary>
        public Dictionary<string, Device> Devices { get; } = new Dictionary<string, Device>();
        /// <summary>ANA: one-time activation code → the person DigiD logged in.</summary>
        public Dictionary<string, Activation> Activations { get; } = new Dictionary<string, Activation>();
        /// <summary>BSN (the JWT's unique_name) → "dataset/scenario" chosen at DigiD time.</summary>
        public Dictionary<string, string> Users { get; } = new Dictionary<string, string>();
        /// <summary>BAR: the BSNs registered with the app.</summary>
        public HashSet<string> BarRegistrations { get; } = new HashSet<string>();
        /// <summary>Pin server: base64 UserId → registration.</summary>
        public Dictionary<string, PinRegistration> Pins { get; } = new Dictionary<string, PinRegistration>();
        /// <summary>MNS: "appId/deviceToken" → the RegisterV3Request.</summary>
        public Dictionary<string, JObject> Mns { get; } = new Dictionary<string, JObject>();
        /// <summary>Piwik: every tracking request received.</summary>
        public List<string> Piwik { get; } = new List<string>();

        /// <summary>The scenario "dataset/scenario", loaded once from data/dataset/scenario.json; null when there is none.</summary>
        public Scenario Scenario(string key)
        {
            if (Scenarios.TryGetValue(key, out var scenario))
            {
                return scenario;
            }

            var parts = key.Split('/');
            if (parts.Length != 2 || parts.Any(p => p.Length == 0 || p.Contains("..") || p.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                || !File.Exists(Path.Combine(DataFolder, parts[0], parts[1] + ".json")))
            {
                return null;
            }

            scenario = Load<Scenario>(Path.Combine(parts[0], parts[1] + ".json"));
            scenario.Contracten = Load<Scenario>(Path.Combine(parts[0], parts[1] + ".json")).Opvang;
            return Scenarios[key] = scenario;
        }

        T Load<T>(string file) => JsonConvert.DeserializeObject<T>(File.ReadAllText(Path.Combine(DataFolder, file)));
    }

    sealed class Call
    {
        public HttpContext Http;
        public string Path;
        public Match Match;
        public string Body;
        public State State;
        public Server Server;

        public string Query(string name) => Http.Request.Query[name].FirstOrDefault();

        public string Header(string name) => Http.Request.Headers[name].FirstOrDefault();

        public JObject Json() => JObject.Parse(Body);

        /// <summary>A string member of a request, whatever the case of its name.</summary>
        public string Str(JObject json, string name) => (string)json.GetValue(name, StringComparison.OrdinalIgnoreCase);
    }

    sealed class Reply
    {
        static readonly JsonSerializerSettings CamelCase = new JsonSerializerSettings
        {
            ContractResolver = new DefaultContractResolver { NamingStrategy = new CamelCaseNamingStrategy() },
        };

        public int Status = 200;
        public string Body;
        public string Location;
        public bool BacksideOk;

        public static Reply Code(int status) => new Reply { Status = status };

        /// <summary>JSON with the member names as written.</summary>
        public static Reply Json(object body) => new Reply { Body = JsonConvert.SerializeObject(body) };

        /// <summary>JSON of a data class, its members in camelCase as the app's Refit clients write them.</summary>
        public static Reply Camel(object body) => new Reply { Body = JsonConvert.SerializeObject(body, CamelCase) };
    }

    /// <summary>Thrown to answer with a bare status code.</summary>
    sealed class Refuse : Exception
    {
        public Refuse(int status) => Status = status;

        public int Status { get; }
    }
}
