using BraroNix.Logging;
using BraroNix.Network;

namespace BraroNix.Configuration
{
    /// <summary>
    /// Settings handed to BraroNix.Initialize. The internal-storage password keys the internal database.
    /// </summary>
    public class BraroNixConfiguration
    {
        public BraroNixConfiguration(string internalStoragePassword, bool wipeInvalidInternalDatabase)
        {
            InternalStoragePassword = internalStoragePassword;
            WipeInvalidInternalDatabase = wipeInvalidInternalDatabase;
        }

        public string InternalStoragePassword { get; }

        /// <summary>
        /// When the internal database cannot be opened with the password: true starts it empty, false throws.
        /// </summary>
        public bool WipeInvalidInternalDatabase { get; }

        /// <summary>
        /// Null gives a default NetworkConfiguration.
        /// </summary>
        public NetworkConfiguration DefaultNetworkConfiguration { get; set; }

        public PinConfiguration PinConfiguration { get; set; }

        /// <summary>
        /// Entries below this level do not reach the logger.
        /// </summary>
        public LogLevel LogLevel { get; set; } = LogLevel.Info;

        public bool LogHttpRequestHeaders { get; set; }

        public bool LogHttpRequestDetails { get; set; }

        public bool LogHttpResponseHeaders { get; set; }

        public bool LogHttpResponseDetails { get; set; }
    }
}
