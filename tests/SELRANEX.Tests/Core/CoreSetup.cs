using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using SELRANEX.Net.Configuration;
using SELRANEX.Net.Services.Backend;
using SELRANEX.Tests.BraroNix;

namespace SELRANEX.Tests.Core
{
    /// <summary>
    /// A fresh stand-in device with BraroNix started and the given settings variant; when a backend is given,
    /// the app's REST clients send to it instead of the network. Everything is put back on dispose.
    /// </summary>
    sealed class CoreSetup : IDisposable
    {
        readonly TestDevice _device = new TestDevice();
        readonly Func<HttpClient> _previousClient = AuthenticatedRestService.Instance.CreateHttpClient;

        public CoreSetup(AppSettings settings, Func<HttpRequestMessage, HttpResponseMessage> backend = null)
        {
            GlobalAppSettings.Settings = settings;
            if (backend != null)
            {
                AuthenticatedRestService.Instance.CreateHttpClient = () => new HttpClient(new FakeServer(request =>
                {
                    Requests.Add(request.RequestUri.PathAndQuery);
                    var response = backend(request);
                    response.RequestMessage = request;
                    return Task.FromResult(response);
                }));
            }
        }

        /// <summary>
        /// Path and query of each request the backend received, in order.
        /// </summary>
        public List<string> Requests { get; } = new List<string>();

        public static HttpResponseMessage Json(string json) =>
            new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent(json, Encoding.UTF8, "application/json") };

        public void Dispose()
        {
            AuthenticatedRestService.Instance.CreateHttpClient = _previousClient;
            _device.Dispose();
        }
    }
}
