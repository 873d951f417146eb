using Newtonsoft.Json;

namespace SELRANEX.Net.Data.Models
{
    //{"state":0, "errorMessage":"invalid accessCode"}
    /// <summary>
    /// <see cref="SELRANEX.Net.Services.Security.EnrollmentEndPoint.DeleteUserAsync(Data.Models.DeleteUserRequest)"/>
    /// </summary>
    public class DeleteUserResponse
    {
        /// <summary>
        /// State is 1 when the request is valid and 0 in case of invalid request parameters. ErrorMessage contains the error context.
        /// Integer – 0..1
        /// </summary>
        public int State { get; set; }
    }
}
