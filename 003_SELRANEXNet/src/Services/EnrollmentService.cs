namespace SELRANEX.Net.Services
{
    using SELRANEX.Net.Configuration;
    using SELRANEX.Net.Data.Models;
    using System.IO;
    using System.Threading.Tasks;

    /// <summary>
    /// Enrollment service.
    /// </summary>
    public class EnrollmentService : JsonApiService, IEnrollmentService
    {
        /// <summary>
        /// Sends enrollment challenge.
        /// </summary>
        /// <param name="request">Enrollment challenge request.</param>
        /// <returns>Returns enrollment challenge response.</returns>
        public async Task<EnrollmentChallengeResponse> SendEnrollmentChallenge(EnrollmentChallengeRequest request)
        {
            // Joined with Path.Combine, like the other backend URLs in these services.
            string url = Path.Combine(GlobalAppSettings.Settings.MacEndpointUrl, "device/StartEnrollment");
            // Post never throws. Any network, status or parse failure arrives here as null.
            return await Post<EnrollmentChallengeResponse>(url, request);
        }
    }
}
