/*
 * Keeps one PinServerInstance in a static field and forwards pincode registration, verification
 * and deregistration to it. InitializeAsync must finish before any other call. It builds the
 * instance and awaits the instance's own initialization before storing it, so IsInitialized stays
 * false during that await. Each forwarding method first passes the field to
 * InternalHelpers.ThrowIfNotInitialized and then calls the instance. IsRegistered reads the
 * instance through the same helpers.
 */
using System.Threading.Tasks;
using BraroNix.Configuration;
using BraroNix.Internal;

namespace BraroNix.PinServer
{
    /// <summary>
    /// Static facade over the single PinServerInstance of the app.
    /// </summary>
    public static class PinServer
    {
        private static PinServerInstance _pinServer;

        public static bool IsInitialized => _pinServer != null;

        public static bool IsRegistered => InternalHelpers.ReturnValueOrThrowIfNotInitialized(typeof(PinServer), _pinServer, _pinServer?.IsRegistered ?? false);

        /// <summary>
        /// Reads the stored registration. A second call is ignored. Under SELRANEX_SERVER the replacement
        /// server's key is used instead of publicKeyXml.
        /// </summary>
        public static async Task InitializeAsync(TargetEnvironment targetEnvironment, string appId, string publicKeyXml)
        {
            if (_pinServer != null)
            {
                Logging.Logging.InternalLog(Logging.LogLevel.Warning, "PinServer has already been initialized, calling this method again will not do anything.");
                return;
            }

            var pinServer = new PinServerInstance(targetEnvironment, appId, Configuration.Configuration.PinServerPublicKey ?? publicKeyXml);
            await pinServer.InitializeAsync();
            // The field is set only after initialization has completed. If
            // pinServer.InitializeAsync throws, _pinServer stays null and a later call to this
            // method can try again.
            _pinServer = pinServer;
        }

        public static Task<PincodeRegistrationResult> RegisterPincodeAsync(byte[] pincodeHash, string secret)
        {
            InternalHelpers.ThrowIfNotInitialized(typeof(PinServer), _pinServer);
            return _pinServer.RegisterPincodeAsync(pincodeHash, secret);
        }

        public static Task<PincodeVerificationResult> VerifyPincodeAsync(byte[] pincodeHash)
        {
            InternalHelpers.ThrowIfNotInitialized(typeof(PinServer), _pinServer);
            return _pinServer.VerifyPincodeAsync(pincodeHash);
        }

        public static Task<PincodeUnregisterResult> DeregisterAsync()
        {
            InternalHelpers.ThrowIfNotInitialized(typeof(PinServer), _pinServer);
            return _pinServer.DeregisterAsync();
        }
    }
}
