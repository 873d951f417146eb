using System;
using BraroNix.Security;

namespace BraroNix.Configuration
{
    /// <summary>
    /// Hosts and credentials of the servers the library calls, per target environment. When SELRANEX_SERVER is
    /// set, every host keeps its path but takes that server's origin.
    /// </summary>
    public class Configuration
    {
        /// <summary>
        /// The licence stays a placeholder: it grants nothing.
        /// </summary>
        internal static ObfuscatedConst SQLCipherLicenseKey { get; } = new ObfuscatedConst(new byte[32], new byte[32]);

        /// <summary>
        /// Under SELRANEX_SERVER the replacement pin server's public key stands in for the one the app gives;
        /// null otherwise.
        /// </summary>
        internal static string PinServerPublicKey => Server == null ? null :
            "<RSAKeyValue><Modulus>s6huRhmDyOISmIRC6j3gs6EMlLqxIoooKFyXe9444yZm88Pcp0gxLWexD4EeWdhScU1cnUWPzbM06JFXUn9qbniDkK3F4MdM9/waCdQ/SKWeZkPGe0B+ZRbRtv+5uDB9yicHCP92SRRDRFPDYiYr6M6ZrzXBszoSuC3GwmSI99JeQiUWFZeMu4BfB0bEbCPiTOM4nwt4+hbRMTuRx4V7MdCzpmo2XfFbp5eff/wWtpw1oB1iJ8qeN4M+d5xpWh64dc40hBzq0ykQWqxjzcHOSQmUzZ+6bgBN5jbZ5IS49g5wm7bRCQgFRFkJlyci1lLGwaegjOFDvBMg/QgA8UmRaAZUAw5ZBM3pIx77FM5p/wdvpryNUd6kKBU5HBgib9+Jx/cbz9MexXH6K2rj+ukOFHZ2mt7i7LmmzasclxX0wKRDRmOOcZ7ccyk5PvKaTASK+aH58RML1MmjWuA/n0MrcRIS0muOzlgh2YO6BRJgb5Y1Ktgy2lr1tQ7+L937+NR5</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";

        static string Server => Environment.GetEnvironmentVariable("SELRANEX_SERVER") is string server && server.Length > 0 ? server : null;

        internal string PinServerUrl { get; private set; }
        internal ObfuscatedConst PinServerDataPower { get; } = new ObfuscatedConst(new byte[32], new byte[20]);
        internal string MnsHostRegister { get; private set; }
        internal string MnsHostSend { get; private set; }
        internal string MnsHostLifecycle { get; private set; }
        internal string MnsRegisterV3Path => "api/v3/register";
        internal string MnsLifecycleUpdateCheckUrl => "api/v2/lifecycle/updatecheck";
        internal ObfuscatedConst NotificationRegisterDataPower { get; } = new ObfuscatedConst(new byte[32], new byte[20]);
        internal ObfuscatedConst NotificationSendDataPower { get; } = new ObfuscatedConst(new byte[32], new byte[20]);
        internal ObfuscatedConst LifecycleDataPower { get; } = new ObfuscatedConst(new byte[32], new byte[20]);

        /// <summary>
        /// Dev and Undefined use the test hosts.
        /// </summary>
        internal static Configuration GetConfiguration(TargetEnvironment targetEnvironment)
        {
            var (pinServer, mns) =
                targetEnvironment == TargetEnvironment.Prd ? ("https://api.pinserver.example/mps/", "https://mns.example/") :
                targetEnvironment == TargetEnvironment.Acc ? ("https://api-acc.pinserver.example/mps/", "https://mns-acc.example/") :
                ("https://api-tst.pinserver.example/mps/", "https://mns-tst.example/");
            return new Configuration
            {
                PinServerUrl = OnServer(pinServer),
                MnsHostRegister = OnServer(mns),
                MnsHostSend = OnServer(mns),
                MnsHostLifecycle = OnServer(mns),
            };
        }

        /// <summary>
        /// Swaps the url's origin for SELRANEX_SERVER's, e.g. https://mns.example/ becomes http://127.0.0.1:5080/.
        /// </summary>
        public static string OnServer(string url) =>
            Server == null ? url : new Uri(Server).GetLeftPart(UriPartial.Authority) + new Uri(url).PathAndQuery;
    }
}
