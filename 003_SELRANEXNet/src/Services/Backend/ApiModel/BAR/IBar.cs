namespace SELRANEX.Net.Services.Backend.ApiModel.BAR
{
    using System.Threading.Tasks;

    using Refit;

    /// <summary>
    /// BAR Api Interface
    /// </summary>
    public interface IBar
    {
        /// <summary>
        /// Delete the registration for the current device/user
        /// </summary>
        /// <returns>void</returns>
        [Delete("/registrations/myself")]
        Task<ApiResponse<Task>> DeleteRegistrationAsync();
    }
}
