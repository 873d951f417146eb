namespace SELRANEX.Net.Services.Backend.ApiModel.MPO
{
    using System.Threading.Tasks;

    using Refit;

    /// <summary>
    /// MPO Api Interface for the childcare hours the institutions report
    /// </summary>
    public interface IAfgenomenOpvangGegevens
    {
        [Get("/pilot/deelnemer")]
        Task<ApiResponse<bool>> GetIsDeelnemerPilotAsync();

        /// <summary>
        /// Get the reported hours of a year. 404 means no data for that year.
        /// </summary>
        [Get("/afgenomenuren/{jaar}")]
        Task<ApiResponse<AfgenomenUren>> GetAfgenomenUrenAsync(int jaar);
    }
}
