using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using BraroNix.Configuration;
using BraroNix.Network;
using Xunit;

// The app keeps process-wide state too (settings, the Forms application, the phone): no two tests run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SELRANEX.Tests.BraroNix
{
    /// <summary>
    /// The library keeps process-wide state (defaults, internal database), so its tests run one at a time.
    /// </summary>
    [CollectionDefinition(Name, DisableParallelization = true)]
    public class DeviceCollection
    {
        public const string Name = "BraroNix device";
    }

    /// <summary>
    /// A fresh stand-in device in a temp folder with BraroNix started on it; removed again on dispose.
    /// </summary>
    sealed class TestDevice : IDisposable
    {
        readonly string _previousFolder = StandIn.Device.DataFolder;

        public TestDevice(PinConfiguration pins = null)
        {
            StandIn.Device.DataFolder = Path.Combine(Path.GetTempPath(), "braronix-test-" + Guid.NewGuid().ToString("N"));
            Start(pins);
        }

        /// <summary>
        /// Starts the library as the app's activity does, also after a restart of the app.
        /// </summary>
        public void Start(PinConfiguration pins = null) =>
            global::BraroNix.BraroNix.Initialize(new Activity(), null, new BraroNixConfiguration("internal-password", false) { PinConfiguration = pins }, null);

        public void Dispose()
        {
            global::BraroNix.BraroNix.InternalDatabase.CloseConnection();
            Directory.Delete(StandIn.Device.DataFolder, true);
            StandIn.Device.DataFolder = _previousFolder;
        }
    }

    /// <summary>
    /// Answers each request with the given function, in place of a server.
    /// </summary>
    sealed class FakeServer : HttpMessageHandler
    {
        readonly Func<HttpRequestMessage, Task<HttpResponseMessage>> _answer;

        public FakeServer(Func<HttpRequestMessage, Task<HttpResponseMessage>> answer)
        {
            _answer = answer;
        }

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken) => _answer(request);
    }
}
