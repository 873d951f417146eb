/*
 * Runs the retry policy of a minimal DataServiceBase subclass around a klantbeeld call. The call's
 * HTTP client is CoreSetup's recording backend, and the test counts the requests that backend
 * received.
 */
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using SELRANEX.Net.Configuration;
using SELRANEX.Net.Services.Backend;
using SELRANEX.Net.Services.Backend.ApiModel.KBD;
using SELRANEX.Net.Services.Data;
using SELRANEX.Tests.BraroNix;
using Xunit;

namespace SELRANEX.Tests.Core
{
    /// <summary>
    /// The data services' retry policy: a request that could not be sent is tried again three times (after 2, 4
    /// and 8 seconds); an answer from the server, whatever its status, is not.
    /// </summary>
    [Collection(DeviceCollection.Name)]
    public class RetryPolicyTests
    {
        /// <summary>
        /// Its Reset does nothing; the class is used here only for its RetryPolicy.
        /// </summary>
        sealed class DataService : DataServiceBase
        {
            public override void Reset()
            {
            }
        }

        [Fact]
        public async Task A_request_that_cannot_be_sent_is_tried_four_times_in_all()
        {
            using var setup = new CoreSetup(new AppSettingsMock(), request => throw new HttpRequestException("Connection refused"));
            var klantbeeld = AuthenticatedRestService.Instance.For<IKlantBeeld>(GlobalAppSettings.Settings.KlantbeeldBaseUrl);

            // Every attempt throws, so the last HttpRequestException leaves ExecuteAsync once the
            // retries are used up.
            await Assert.ThrowsAsync<HttpRequestException>(() => new DataService().RetryPolicy.ExecuteAsync(() => klantbeeld.GetZorgtoeslagKlantbeeldAsync("2024-01-01")));

            // One first attempt plus three retries.
            Assert.Equal(4, setup.Requests.Count);
        }

        [Fact]
        public async Task An_answer_of_the_server_is_not_retried()
        {
            using var setup = new CoreSetup(new AppSettingsMock(), request => new HttpResponseMessage(HttpStatusCode.InternalServerError));
            var klantbeeld = AuthenticatedRestService.Instance.For<IKlantBeeld>(GlobalAppSettings.Settings.KlantbeeldBaseUrl);

            var response = await new DataService().RetryPolicy.ExecuteAsync(() => klantbeeld.GetZorgtoeslagKlantbeeldAsync("2024-01-01"));

            // The 500 response comes back as the result of ExecuteAsync, after a single request.
            Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
            Assert.Single(setup.Requests);
        }
    }
}
