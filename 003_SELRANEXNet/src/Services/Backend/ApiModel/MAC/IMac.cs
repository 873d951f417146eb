namespace SELRANEX.Net.Services.Backend.ApiModel.MAC
{
    using System.Threading.Tasks;

    using SELRANEX.Net.Data.Models;

    using Refit;

    /// <summary>
    /// MAC Api Interface
    /// </summary>
    public interface IMac
    {
        /// <summary>
        /// Delete all device registrations of the current user
        /// </summary>
        [Post("/device/DeleteAllRegistrations")]
        Task<ApiResponse<DeleteUserResponse>> DeleteAllRegistrationsAsync([Body] DeleteUserRequest request);
    }
}
