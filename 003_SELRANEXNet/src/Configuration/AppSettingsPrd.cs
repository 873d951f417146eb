using BraroNix.Configuration;
using static BraroNix.Configuration.Configuration;
using BraroNix.Security;
using System;
namespace SELRANEX.Net.Configuration
{
    public class AppSettingsPrd : AppSettings
    {
        /// <summary>
        /// The registry is static, so every new instance calls AddPinningDomain again for the same
        /// host. Catching ArgumentException keeps such a repeat from ending construction, while
        /// other exception types still propagate.
        /// </summary>
        public AppSettingsPrd()
        {
			try
            {
                // Two pins are registered for the same host in one entry, so the connection to it
                // is checked against both.
                AppSettings.CertificatePinning.AddPinningDomain("fed01.portal.example", new[] { "n3XsvZbO+ptSBOiGVovYPA2rO9YdHbWQPMdTuhc3V1M=", "sha256/goLLGY6zgs6z5STCKme6vVeL64FfsVVtE4xlkzHqZiw=" }, null, true);
            }
            catch (ArgumentException)
            {
                //already added
            }
        }

		/// <summary>
		/// Each address goes through OnServer, which is imported statically. Because the property
		/// is expression-bodied, its body runs again on every read and nothing is cached here.
		/// </summary>
		public override string KlantbeeldBaseUrl => OnServer("https://api.gateway.example/aag/v1/selranex/KlantbeeldService");

		public override string KinderopvangOrganisatieBaseUrl => OnServer("https://api.gateway.example/aag/v1/selranex/KinderOpvangOrganisaties");

		public override string BerichtenBaseUrl => OnServer("https://api.gateway.example/aag/v1/selranex/ArbPersonalMessageGetMessages/api/v1");

		public override string PoortInMapperBaseUrl => OnServer("https://api.gateway.example/aag/v1/selranex/PoortInMapperService");

		public override string PVABaseUrl => OnServer("https://api.gateway.example/aag/v1/selranex/ParametersVoorApp/api/v2/parameters");

		public override string BarBaseUrl => OnServer("https://api.gateway.example/aag/v1/selranex/BsnAppRegistratiePublic/api/v1");

		public override string MPOBaseUrl => OnServer("https://api.gateway.example/mpo/mpo/api");

		public override string PiwikServiceUrl => OnServer("https://stats.analytics.example/piwik/piwik.php");

		public override ObfuscatedConst PiwikServiceId => new ObfuscatedConst(new byte[32], new byte[36]);

		public override string AnaUrl => OnServer("https://fed01.portal.example/AuthenticatieNaarApp/");

		public override string MacEndpointUrl => OnServer("https://api.gateway.example/mac/api");
        public override string MacAppId => "MAC_APP_ID_PLACEHOLDER";
		/// <summary>
		/// Reports Prd, matching the production hosts above.
		/// </summary>
		public override TargetEnvironment TargetEnvironment => TargetEnvironment.Prd;

		public override ObfuscatedConst MnsAppId => new ObfuscatedConst(new byte[32], new byte[3]);

		public override ObfuscatedConst MacDatapowerUserName => new ObfuscatedConst(new byte[32], new byte[26]);

		public override ObfuscatedConst MacDatapowerPassword => new ObfuscatedConst(new byte[32], new byte[20]);

		public override ObfuscatedConst AagDataPowerUserName => new ObfuscatedConst(new byte[32], new byte[26]);

		public override ObfuscatedConst AagDataPowerPassword => new ObfuscatedConst(new byte[32], new byte[20]);

		public override ObfuscatedConst BraroNixInternalStoragePassword => new ObfuscatedConst(new byte[32], new byte[40]);

		public override ObfuscatedConst MPODataPowerUserName => new ObfuscatedConst(new byte[32], new byte[26]);

		public override ObfuscatedConst MPODataPowerPassword => new ObfuscatedConst(new byte[32], new byte[20]);

        public override ObfuscatedConst PilotEnqueteUrl => new ObfuscatedConst(new byte[32], new byte[]{ 50, 115, 209, 202, 54, 35, 17, 126, 227, 96, 74, 249, 186, 169, 217, 6, 8, 172, 198, 203, 241, 147, 21, 104, 226, 208, 58, 110, 255, 5, 164, 254, 63, 40, 151, 142, 112, 41, 127, 104, 178, 53, 21, 226, 158, 252, 128, 87, 79, 236 });
    }
}
