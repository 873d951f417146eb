/*
 * Supplies fixed configuration values in place of the base settings: datalab preset values, a
 * production target environment, a disabled MNS flag, a one-hour background lock and several
 * credential properties, some of them null. The constructor registers a certificate pin for one
 * test API domain and tolerates that domain already being pinned.
 */
using System;
using BraroNix.Configuration;
using BraroNix.Security;

namespace SELRANEX.Net.Configuration
{
    public class AppSettingsMock : AppSettings
    {

        public override DateTime DatalabPresetDatetime { get; } = new DateTime(2022, 1, 22);
        public override string DatalabPresetDataset { get; } = "demo.user@example.example";
        public override string DatalabPresetSelectedScenario { get; } = "554449201_KOOS_BASIS_01";

        public AppSettingsMock()
        {
            // Catching the ArgumentException keeps construction from failing when the domain
            // already has a pin.
            try
            {
                CertificatePinning.AddPinningDomain("tst-api.example", "sha256/SZGPyaQfyRQHgSKqY78T8/5tpBfPSXmltyje5iW+c0U=", null, true);
            }
            catch (ArgumentException)
            {
                //Pinning for this domain already done in the Base class
            }
        }

        public override TargetEnvironment TargetEnvironment => TargetEnvironment.Prd;

        /// <summary>
        /// Each read of these expression-bodied properties builds a new instance.
        /// </summary>
        public override ObfuscatedConst MnsAppId => new ObfuscatedConst(new byte[] { 0x00 /* placeholder */ }, new byte[] { 0x00 /* placeholder */ });

        public override bool MNS => false;

        /// <summary>
        /// The value is in minutes, so the app locks after an hour in the background.
        /// </summary>
        public override int LockAppWhenMinutesInBackground => 60;

        public override ObfuscatedConst MacDatapowerUserName => new ObfuscatedConst(new byte[] { 0x00 /* placeholder */ }, new byte[] { 0x00 /* placeholder */ });

        public override ObfuscatedConst MacDatapowerPassword => new ObfuscatedConst(new byte[] { 0x00 /* placeholder */ }, new byte[] { 0x00 /* placeholder */ });

        /// <summary>
        /// Callers reading these null credentials must handle a missing value.
        /// </summary>
        public override ObfuscatedConst AagDataPowerUserName => null;

        public override ObfuscatedConst AagDataPowerPassword => null;

        public override ObfuscatedConst BraroNixInternalStoragePassword => new ObfuscatedConst(new byte[] { 0x00 /* placeholder */ }, new byte[] { 0x00 /* placeholder */ });

        public override ObfuscatedConst MPODataPowerUserName => null;

        public override ObfuscatedConst MPODataPowerPassword => null;

        /// <summary>
        /// The preset values above are still defined, but this flag switches the datalab preset
        /// off.
        /// </summary>
        public override bool IsDatalabPresetEnabled { get; } = false;

        public override ObfuscatedConst PilotEnqueteUrl => new ObfuscatedConst(new byte[] { 0x00 /* placeholder */ }, new byte[] { 0x00 /* placeholder */ });
    }
}
