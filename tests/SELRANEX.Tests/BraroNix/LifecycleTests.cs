/*
 * Tests the app update check against a lifecycle server run on loopback, reached through the
 * SELRANEX_SERVER environment variable. CheckAsync starts the check before it waits for the
 * connection, reads the JSON body and the AppAuthorization header, writes a canned reply and only
 * then awaits the result, so the test sees both what was sent and how the reply was mapped. The
 * variable is cleared in finally blocks so later tests are not pointed at a listener that is gone.
 * The last test serves a self-signed certificate over raw TLS to see how the check ends when it
 * can't trust the connection.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using BraroNix.Configuration;
using BraroNix.Lifecycle;
using Newtonsoft.Json.Linq;
using Xunit;

namespace SELRANEX.Tests.BraroNix
{
    [Collection(DeviceCollection.Name)]
    public class LifecycleTests
    {
        /// <summary>
        /// Binding to port 0 lets the OS pick a free port; the listener is stopped right away so
        /// HttpListener can take the port.
        /// </summary>
        static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Runs the update check against a lifecycle server on loopback (SELRANEX_SERVER) that answers with body.
        /// </summary>
        static async Task<(Mns2LifecycleResponse Response, JObject Request, string AppAuthorization)> CheckAsync(string body)
        {
            var port = FreePort();
            using var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            // Set before UpdateCheckAsync is called, so the check is pointed at this listener.
            Environment.SetEnvironmentVariable("SELRANEX_SERVER", $"http://127.0.0.1:{port}/");
            try
            {
                // Not awaited yet: the check has to be in flight for GetContextAsync to receive
                // its request, and awaiting it first would wait for a reply that is never sent.
                var check = Lifecycle.UpdateCheckAsync("selranex", TargetEnvironment.Tst, "1.2.0");
                var context = await listener.GetContextAsync();
                // Method and path are compared together, so the check must POST to the v2
                // update-check endpoint.
                Assert.Equal("POST /api/v2/lifecycle/updatecheck", $"{context.Request.HttpMethod} {context.Request.Url.AbsolutePath}");
                var request = JObject.Parse(await new StreamReader(context.Request.InputStream).ReadToEndAsync());
                var bytes = Encoding.UTF8.GetBytes(body);
                context.Response.ContentType = "application/json";
                await context.Response.OutputStream.WriteAsync(bytes);
                // Closing the response ends it, which lets the pending check read the body and
                // finish.
                context.Response.Close();
                return (await check, request, context.Request.Headers["AppAuthorization"]);
            }
            finally
            {
                Environment.SetEnvironmentVariable("SELRANEX_SERVER", null);
            }
        }

        [Fact]
        public async Task The_update_check_sends_the_app_and_maps_the_reply()
        {
            using var device = new TestDevice();

            // The body carries both "message" and "Message"; the assertions show the lower-case
            // key maps to Message and the capitalised one to ErrorMessage.
            var (response, request, appAuthorization) = await CheckAsync("{\"type\":\"MustUpdate\",\"latestVersion\":\"2.0.0\",\"message\":\"Update nu\",\"Message\":\"Fout\"}");

            // JToken.EqualityComparer compares the JSON by value, not by text; osVersion and
            // platform are not arguments of the call, while the name and version are.
            Assert.Equal(JObject.Parse("{\"applicationName\":\"selranex\",\"applicationVersion\":\"1.2.0\",\"osVersion\":\"13\",\"platform\":1}"), request, JToken.EqualityComparer);
            Assert.StartsWith("Basic ", appAuthorization);
            Assert.Equal(Mns2Status.MustUpdate, response.Status);
            Assert.Equal("2.0.0", response.LatestVersion);
            Assert.Equal("Update nu", response.Message);
            Assert.Equal("Fout", response.ErrorMessage);
        }

        [Fact]
        public async Task A_DataPower_error_gives_no_result()
        {
            using var device = new TestDevice();

            // A body holding only a message, like a gateway's invalid-API-key reply, counts as an
            // error, so the check yields no response object at all.
            Assert.Null((await CheckAsync("{\"message\":\"invalid x-api-key\"}")).Response);
        }

        [Fact]
        public async Task An_untrusted_connection_forces_the_current_version()
        {
            using var device = new TestDevice();
            var request = new CertificateRequest("CN=127.0.0.1", RSA.Create(2048), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            using var certificate = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(1));
            // A raw TCP listener instead of HttpListener lets the test run the TLS handshake
            // itself with a certificate the client won't trust.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Environment.SetEnvironmentVariable("SELRANEX_SERVER", $"https://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}/");
            try
            {
                // Unlike CheckAsync, no version is passed here.
                var check = Lifecycle.UpdateCheckAsync("selranex", TargetEnvironment.Tst);
                using (var client = await listener.AcceptTcpClientAsync())
                using (var tls = new SslStream(client.GetStream()))
                {
                    try
                    {
                        await tls.AuthenticateAsServerAsync(certificate);
                    }
                    catch (Exception)
                    {
                        // The device may drop the connection as soon as it has seen the certificate.
                    }
                }
                // The check completes with a result rather than throwing, even though the
                // handshake failed.
                var response = await check;

                Assert.Equal(Mns2Status.Force, response.Status);
                // The forced update names 1.0.0 as the latest version.
                Assert.Equal("1.0.0", response.LatestVersion);
            }
            finally
            {
                Environment.SetEnvironmentVariable("SELRANEX_SERVER", null);
                // This listener has no using, so it is stopped here whatever the outcome.
                listener.Stop();
            }
        }
    }
}
