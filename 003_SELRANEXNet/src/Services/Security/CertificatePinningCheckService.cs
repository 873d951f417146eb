using System;
using System.Threading.Tasks;
using BraroNix.Network;

namespace SELRANEX.Net.Services.Security
{
    /// <summary>
    /// Checks that pinning is in force by letting BraroNix call a host outside every pin
    /// configuration: pinning that works refuses that call.
    /// </summary>
    public class CertificatePinningCheckService : ICertificatePinningCheckService
    {
        private Task<bool> _pinningCheck;

        public void StartCertificateCheck()
        {
            _pinningCheck = Network.IsPinningWorkingAsync();
        }

        /// <summary>
        /// A started check is used once; without one a new check runs.
        /// </summary>
        public async Task CheckPinningIsActiveAsync()
        {
            var pinningCheck = _pinningCheck ?? Network.IsPinningWorkingAsync();
            _pinningCheck = null;

            if (!await pinningCheck)
            {
                throw new InvalidOperationException("Certificate pinning is not active");
            }
        }
    }
}
