/*
 * Supplies the test-environment values for the same settings as AppSettingsPrd, pointing at the
 * api-ota gateway and the test sign-in host. Its constructor registers a single certificate pin
 * for that host with the static AppSettings.CertificatePinning registry. It overrides neither
 * PiwikServiceUrl nor PiwikServiceId, so reads of those come from whatever AppSettings itself
 * provides.
 */
using BraroNix.Configuration;
using static BraroNix.Configuration.Configuration;
using BraroNix.Security;
using System;

namespace SELRANEX.Net.Configuration
{
	public class AppSettingsTst : AppSettings
	{
        public AppSettingsTst()
        {
			try
			{
				// Uses the single-pin overload, where AppSettingsPrd passes an array of two. Any
				// ArgumentException is swallowed below, so constructing a second instance does not
				// fail.
				AppSettings.CertificatePinning.AddPinningDomain("fed01.tst.portal.example", "yOk62tR8F5RvoWXXeYult/ds/ClbzYO402azOdD3XzU=", null, true);
            }
			catch (ArgumentException)
			{
                //already added
            }
		}

		public override string KlantbeeldBaseUrl => OnServer("https://api-ota.gateway.example/aag-tst-ut/v1/selranex/KlantbeeldService");

		public override string KinderopvangOrganisatieBaseUrl => OnServer("https://api-ota.gateway.example/aag-tst-ut/v1/selranex/KinderOpvangOrganisaties");

		public override string BerichtenBaseUrl => OnServer("https://api-ota.gateway.example/aag-tst-ut/v1/selranex/ArbPersonalMessageGetMessages/api/v1");

		public override string PoortInMapperBaseUrl => OnServer("https://api-ota.gateway.example/aag-tst-ut/v1/selranex/PoortInMapperService");

		public override string PVABaseUrl => OnServer("https://api-ota.gateway.example/aag-tst-ut/v1/selranex/ParametersVoorApp/api/v2/parameters");

		public override string BarBaseUrl => OnServer("https://api-ota.gateway.example/aag-tst-ut/v1/selranex/BsnAppRegistratiePublic/api/v1");

		public override string MPOBaseUrl => OnServer("https://api-ota.gateway.example/mpo-tst/mpo/api");

		public override string AnaUrl => OnServer("https://fed01.tst.portal.example/AuthenticatieNaarApp-UT/");

		public override string MacEndpointUrl => OnServer("https://api-ota.gateway.example/mac-tst/api");
		public override string MacAppId => "MAC_APP_ID_PLACEHOLDER";

		/// <summary>
		/// Reports Acc even though the class and its hosts are named for test. Code that branches
		/// on TargetEnvironment therefore sees this configuration as Acc.
		/// </summary>
		public override TargetEnvironment TargetEnvironment => TargetEnvironment.Acc;

		public override ObfuscatedConst AagDataPowerUserName => new ObfuscatedConst(new byte[32], new byte[30]);

		public override ObfuscatedConst AagDataPowerPassword => new ObfuscatedConst(new byte[32], new byte[20]);

		public override ObfuscatedConst MnsAppId => new ObfuscatedConst(new byte[32], new byte[6]);

		public override ObfuscatedConst MacDatapowerUserName => new ObfuscatedConst(new byte[32], new byte[30]);

		public override ObfuscatedConst MacDatapowerPassword => new ObfuscatedConst(new byte[32], new byte[20]);

		public override ObfuscatedConst BraroNixInternalStoragePassword => new ObfuscatedConst(new byte[32], new byte[40]);

		public override ObfuscatedConst MPODataPowerUserName => new ObfuscatedConst(new byte[32], new byte[30]);

		public override ObfuscatedConst MPODataPowerPassword => new ObfuscatedConst(new byte[32], new byte[20]);

        public override ObfuscatedConst PilotEnqueteUrl => new ObfuscatedConst(new byte[32], new byte[]{ 1, 211, 135, 212, 79, 138, 15, 0, 160, 220, 153, 209, 168, 224, 217, 226, 39, 230, 16, 124, 1, 108, 156, 108, 45, 101, 93, 235, 244, 10, 244, 32, 12, 136, 193, 144, 9, 128, 97, 22, 241, 137, 195, 199, 243, 183, 246, 182, 98, 166 });
    }

}
