/*
 * Refit turns each method into a POST that sends its request object as the JSON body to a path
 * under the PIM base url. With ApiResponse as the result, error statuses come back instead of
 * being thrown, so each caller must check the status itself.
 */
namespace SELRANEX.Net.Services.Backend.ApiModel.PIM
{
    using System.Threading.Tasks;

    using Refit;

    /// <summary>
    /// PIM Api Interface for reporting changes; an accepted change answers 201.
    /// </summary>
    public interface IPoortInMapper
    {
        [Post("/inkomen")]
        Task<ApiResponse<Task>> SetInkomenAsync([Body] InkomenWijzigenRequest request);

        [Post("/opvang")]
        Task<ApiResponse<Task>> SetOpvangAsync([Body] OpvangWijzigenRequest request);

        [Post("/doelgroep/stoppen")]
        Task<ApiResponse<Task>> StopDoelgroepAsync([Body] DoelgroepStoppenRequest request);

        /// <summary>
        /// Starting and stopping daily tasks are separate calls, each with its own request shape.
        /// </summary>
        [Post("/dagtaken/starten")]
        Task<ApiResponse<Task>> StartDagtakenAsync([Body] StartDagtakenRequest request);

        [Post("/dagtaken/stoppen")]
        Task<ApiResponse<Task>> StopDagtakenAsync([Body] StopDagtakenRequest request);
    }
}
