/*
 * Supplies the acceptance-environment settings. The constructor registers one pinned domain in the
 * pin configuration that all settings instances share. The overrides point each service at fixed
 * hosts through OnServer instead of the datalab paths, so DataSet and Scenario no longer shape
 * these URLs. They also supply the credential values that the base leaves abstract.
 */
using BraroNix.Configuration;
using static BraroNix.Configuration.Configuration;
using BraroNix.Network;
using BraroNix.Security;

namespace SELRANEX.Net.Configuration
{
    public class AppSettingsAcc : AppSettings
    {
        public AppSettingsAcc()
        {
            // Every instance adds to the same static pin set. An ArgumentException from
            // AddPinningDomain is swallowed so that construction goes on, but any other exception
            // still escapes the constructor.
            try
            {
                CertificatePinning.AddPinningDomain("fed01.tst.benefits.example", "yOk62tR8F5RvoWXXeYult/ds/ClbzYO402azOdD3XzU=", null, true);
            }
            catch (System.ArgumentException)
            { }
        }

        public override string KlantbeeldBaseUrl => OnServer("https://api-ota.taxoffice.example/aag-tst-xt/v1/selranex/KlantbeeldService");

        public override string KinderopvangOrganisatieBaseUrl => OnServer("https://api-ota.taxoffice.example/aag-tst-xt/v1/selranex/KinderOpvangOrganisaties");

        public override string BerichtenBaseUrl => OnServer("https://api-ota.taxoffice.example/aag-tst-xt/v1/selranex/ArbPersonalMessageGetMessages/api/v1");

        /// <summary>
        /// This is overridden separately from KlantbeeldBaseUrl, so in this environment the two no
        /// longer share an address.
        /// </summary>
        public override string PoortInMapperBaseUrl => OnServer("https://api-ota.taxoffice.example/aag-tst-xt/v1/selranex/PoortInMapperService");

        public override string PVABaseUrl => OnServer("https://api-ota.taxoffice.example/aag-tst-xt/v1/selranex/ParametersVoorApp/api/v2/parameters");

        public override string BarBaseUrl => OnServer("https://api-ota.taxoffice.example/aag-tst-xt/v1/selranex/BsnAppRegistratiePublic/api/v1");

        public override string MPOBaseUrl => OnServer("https://api-ota.taxoffice.example/mpo-acc/mpo/api");

        /// <summary>
        /// Points at the host that the constructor pins.
        /// </summary>
        public override string AnaUrl => OnServer("https://fed01.tst.benefits.example/AuthenticatieNaarApp/");

        public override string MacEndpointUrl => OnServer("https://api-ota.taxoffice.example/mac-acc/api");

        /// <summary>
        /// Unlike the URLs, this value is not passed through OnServer.
        /// </summary>
        public override string MacAppId => "YOUR_MAC_APP_ID_ACC";

        public override TargetEnvironment TargetEnvironment => TargetEnvironment.Acc;

        /// <summary>
        /// Each credential read builds a new instance; members not overridden here, such as
        /// DatalabBaseUrl and the static limits, are inherited unchanged.
        /// </summary>
        public override ObfuscatedConst AagDataPowerUserName => new ObfuscatedConst(new byte[] { 0x00 }, new byte[] { 0x00 });
        public override ObfuscatedConst AagDataPowerPassword => new ObfuscatedConst(new byte[] { 0x00 }, new byte[] { 0x00 });

        public override ObfuscatedConst MnsAppId => new ObfuscatedConst(new byte[] { 0x00 }, new byte[] { 0x00 });

        public override ObfuscatedConst MacDatapowerUserName => new ObfuscatedConst(new byte[] { 0x00 }, new byte[] { 0x00 });
        public override ObfuscatedConst MacDatapowerPassword => new ObfuscatedConst(new byte[] { 0x00 }, new byte[] { 0x00 });

        public override ObfuscatedConst BraroNixInternalStoragePassword => new ObfuscatedConst(new byte[] { 0x00 }, new byte[] { 0x00 });

        public override ObfuscatedConst MPODataPowerUserName => new ObfuscatedConst(new byte[] { 0x00 }, new byte[] { 0x00 });
        public override ObfuscatedConst MPODataPowerPassword => new ObfuscatedConst(new byte[] { 0x00 }, new byte[] { 0x00 });

        public override ObfuscatedConst PilotEnqueteUrl => new ObfuscatedConst(new byte[] { 0x00 }, new byte[] { 0x00 });
    }
}
