using System.Threading.Tasks;

namespace SELRANEX.Net.Services.Security
{
    public interface ICertificatePinningCheckService
    {
        /// <summary>
        /// Starts the check without waiting for it; CheckPinningIsActiveAsync picks up its result.
        /// </summary>
        void StartCertificateCheck();

        /// <summary>
        /// Throws when certificate pinning is not active.
        /// </summary>
        Task CheckPinningIsActiveAsync();
    }
}
