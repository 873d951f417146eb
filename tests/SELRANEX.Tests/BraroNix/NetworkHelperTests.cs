/*
 * Tests the generic HTTP helpers against a fake message handler, so no request leaves the process.
 * PostAsync wraps Network.PostAsync with a handler that answers a fixed status, body and media
 * type. The theory pins down which replies count as failure and where their status and error
 * message come from; the facts check that a message beside ordinary fields is still a success and
 * how credentials and extra headers go out on a PUT.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using BraroNix.Network;
using Xunit;

namespace SELRANEX.Tests.BraroNix
{
    [Collection(DeviceCollection.Name)]
    public class NetworkHelperTests
    {
        /// <summary>
        /// Each call gets its own HttpClient through customHttpClient, so the shared default client
        /// is not involved; the request body is not inspected.
        /// </summary>
        static Task<NetworkResponse<Dictionary<string, string>>> PostAsync(int status, string body, string mediaType = "application/json") =>
            Network.PostAsync<Dictionary<string, string>>("https://server.test/api", new { A = 1 }, customHttpClient: new HttpClient(new FakeServer(_ =>
                Task.FromResult(new HttpResponseMessage((HttpStatusCode)status) { Content = new StringContent(body, Encoding.UTF8, mediaType) }))));

        /// <summary>
        /// Rows traced: a 200 whose body is only a message fails even as text/plain, keeping 200; a
        /// code field (14499) replaces the HTTP status; a faultCode does not; an exceptionMessage
        /// is joined to the message with " - "; an HTML page takes 404 from its title and has no
        /// message; a 500 with an ordinary body fails without a message.
        /// </summary>
        [Theory]
        [InlineData(200, "{\"message\":\"invalid x-api-key\"}", "text/plain", 200, "invalid x-api-key")]
        [InlineData(299, "{\"message\":\"mq call error\",\"code\":\"14499\"}", "application/json", 14499, "mq call error")]
        [InlineData(200, "{\"message\":\"rule fired\",\"faultCode\":\"4001\",\"faultString\":\"Stylesheet\"}", "application/json", 200, "rule fired")]
        [InlineData(299, "{\"message\":\"Service Unavailable\",\"exceptionMessage\":\"Handshake 500\"}", "application/json", 299, "Service Unavailable - Handshake 500")]
        [InlineData(200, "<html><head><title>404 Not Found</title></head><body>", "text/html", 404, null)]
        [InlineData(500, "{\"result\":\"x\"}", "application/json", 500, null)]
        public async Task A_DataPower_error_or_a_status_outside_2xx_is_no_success(int status, string body, string mediaType, int expectedStatus, string expectedError)
        {
            var response = await PostAsync(status, body, mediaType);

            Assert.False(response.IsSuccess);
            Assert.Equal(expectedStatus, response.StatusCode);
            Assert.Equal(expectedError, response.ErrorMessage);
            // In every row the result stays null, even for the 500 whose body is valid JSON.
            Assert.Null(response.Result);
        }

        [Fact]
        public async Task A_2xx_reply_whose_message_comes_with_other_fields_is_a_success()
        {
            // Unlike the first theory row, the message comes with latestVersion, so the body is
            // read as a result instead of an error.
            var response = await PostAsync(200, "{\"message\":\"Update now\",\"latestVersion\":\"2.0\"}");

            Assert.True(response.IsSuccess);
            Assert.Equal("2.0", response.Result["latestVersion"]);
        }

        [Fact]
        public async Task Credentials_go_as_basic_headers_beside_the_json_body()
        {
            HttpRequestMessage sent = null;
            string content = null;
            var client = new HttpClient(new FakeServer(async request =>
            {
                sent = request;
                content = await request.Content.ReadAsStringAsync();
                return new HttpResponseMessage(HttpStatusCode.OK);
            }));

            // The assertions show where each argument ends up: app:secret in AppAuthorization,
            // user:pw in Authorization and the dictionary entry as its own header.
            await Network.PutAsync<string>("https://server.test/api", new { Token = "t" }, "app:secret", "user:pw", new Dictionary<string, string> { ["AppId"] = "selranex" }, client);

            Assert.Equal("Basic " + System.Convert.ToBase64String(Encoding.UTF8.GetBytes("app:secret")), sent.Headers.GetValues("AppAuthorization").Single());
            Assert.Equal("Basic dXNlcjpwdw==", sent.Headers.Authorization.ToString());
            Assert.Equal("selranex", sent.Headers.GetValues("AppId").Single());
            Assert.Equal("application/json", sent.Headers.Accept.Single().MediaType);
            // The body is compact JSON with the property name as declared.
            Assert.Equal("{\"Token\":\"t\"}", content);
        }
    }
}
