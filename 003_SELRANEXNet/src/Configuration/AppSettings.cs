/*
 * Holds the settings the app reads for one target environment: endpoint URLs, credentials, lock
 * and PIN limits, formatting, and the datalab service paths. Static members are shared by every
 * environment. Virtual and abstract members let a subclass replace values, and the abstract
 * credential members have no base value at all. The datalab service URLs are rebuilt on each read
 * from DatalabBaseUrl, DataSet and Scenario, so those three must be set before a request URL is
 * taken.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using BraroNix.Configuration;
using static BraroNix.Configuration.Configuration;
using BraroNix.Network;
using BraroNix.Security;
using SELRANEX.Net.Services;
using SELRANEX.Net.Services.Backend.ApiModel.PVA;
using TargetEnvironment = BraroNix.Configuration.TargetEnvironment;

namespace SELRANEX.Net.Configuration
{
    public abstract class AppSettings
    {
        public const string KeyStoreServiceId = "SELRANEX";
        public const string DigidDomain = "https://digid.nl";
        public const string IosAppStoreUrl = "itms-apps://itunes.apple.com/app/idYOUR_APP_STORE_ID";
        public const string AndroidAppStoreUrl = "market://details?id=nl.example.selranex.pub";
        public const string AndroidAppStoreUrlFallBack = "https://play.google.com/store/apps/details?id=nl.example.selranex.pub";

        public static readonly ObfuscatedConst DbKeyLocation = new ObfuscatedConst(new byte[] { 0x00 }, new byte[] { 0x00 });
        public static readonly ObfuscatedConst KeyChainPassword = new ObfuscatedConst(new byte[] { 0x00 }, new byte[] { 0x00 });

        /// <summary>
        /// One pin configuration is shared by all instances and every subclass. It is built with
        /// its parameterless constructor on the first read of CertificatePinning, so pins added by
        /// any subclass constructor accumulate in this single object.
        /// </summary>
        private static Lazy<PinConfiguration> _certPinningService = new Lazy<PinConfiguration>();

        public static PinConfiguration CertificatePinning => _certPinningService.Value;

        public abstract ObfuscatedConst MacDatapowerUserName { get; }

        public abstract ObfuscatedConst MacDatapowerPassword { get; }

        public abstract ObfuscatedConst MnsAppId { get; }

        public abstract ObfuscatedConst AagDataPowerUserName { get; }

        public abstract ObfuscatedConst AagDataPowerPassword { get; }

        public abstract ObfuscatedConst BraroNixInternalStoragePassword { get; }

        public abstract ObfuscatedConst MPODataPowerUserName { get; }

        public abstract ObfuscatedConst MPODataPowerPassword { get; }

        public abstract ObfuscatedConst PilotEnqueteUrl { get; }

		public static readonly bool IsInternalApp = false;

        public virtual string DBSettingsName => "settings.db";
        public virtual bool IsAppInForeGround { get; set; }
        public virtual bool PreMacPeriodActive { get; set; } = false;

        /// <summary>
        /// DataSet and Scenario can only be set from within this assembly. Until they are set they
        /// are null, and the datalab URLs below get an empty path segment in their place.
        /// </summary>
        public virtual string DataSet { get; internal set; }
        public virtual string Scenario { get; internal set; }
        public virtual string CurrentBSN { get; internal set; } = "000000000";

        public virtual string MaxOpvangUrenRekenhulp => "https://www.taxoffice.example/wps/wcm/connect/nl/kinderopvangtoeslag/content/hulpmiddel-maximum-aantal-opvanguren-kinderopvangtoeslag-berekenen";
        public virtual string DateFormat { get; internal set; } = "dd-MM-yyyy";

        /// <summary>
        /// A new nl-NL culture is created on every read, independent of the device's current
        /// culture.
        /// </summary>
        public CultureInfo CultureInfo => System.Globalization.CultureInfo.CreateSpecificCulture("nl-NL");

        /// <summary>
        /// The initializer runs once, when the instance is constructed. The year therefore stays
        /// fixed even if the instance outlives a year change, unless a caller overwrites it.
        /// </summary>
        public virtual int ChosenYear { get; set; } = DateTimeService.Instance.Now.Year;
        public virtual int FixedMpoYear { get; set; } = 2023;
        public virtual string MpoSupportPhoneNumber { get; set; } = "+31 20 5550100";

        public virtual string AnalyticsConfig => "TST";
        public virtual string PiwikServiceUrl => OnServer("https://analytics.example/piwik/piwik.php");
        /// <summary>
        /// Expression-bodied, so each read yields a new instance, unlike the static readonly values
        /// above, which are created once.
        /// </summary>
        public virtual ObfuscatedConst PiwikServiceId => new ObfuscatedConst(new byte[] { 0x00 }, new byte[] { 0x00 });

        /// <summary>
        /// These two are public instance fields rather than properties, so subclasses cannot
        /// override them and any caller can replace them.
        /// </summary>
        public ObfuscatedConst PlayStoreId = new ObfuscatedConst(new byte[] { 0x00 }, new byte[] { 0x00 });
        public ObfuscatedConst AppStoreId = new ObfuscatedConst(new byte[] { 0x00 }, new byte[] { 0x00 });

		public virtual string MacAppId => "YOUR_MAC_APP_ID_TST";
        public virtual string MacEndpointUrl => OnServer("https://test-api.example/api/");

		public virtual string MijnToeslagenUrl => "https://mijn.benefits.example";
        public virtual string AnaUrl => OnServer("http://mock.example/api/ANA/openapp");
        public virtual ObfuscatedConst DBSubfolderName => new ObfuscatedConst(new byte[] { 0x00 }, new byte[] { 0x00 });
        public virtual ObfuscatedConst AppCenterAppIdDroid => new ObfuscatedConst(new byte[] { 0x00 }, new byte[] { 0x00 });
        public virtual ObfuscatedConst AppCenterAppIdIOS => new ObfuscatedConst(new byte[] { 0x00 }, new byte[] { 0x00 });
        public virtual ObfuscatedConst SyncfusionLicense => new ObfuscatedConst(new byte[] { 0x00 }, new byte[] { 0x00 });

        public virtual TargetEnvironment TargetEnvironment => TargetEnvironment.Tst;

        public static readonly bool DoExcludeFilesAndDBFromBackups = true;

        public static readonly int AutologinBiometricUnlockWithinSeconds = 30;
        public static readonly int WipeDataAfterInvalidPinAttempts = 5;
        public static readonly int ForcePincodeLoginAfterHoursInactivity = -1;
        public static readonly bool AnalyticsDebugOutput = true;

        public virtual int LockAppWhenMinutesInBackground => 5;

        public virtual string SchattenURL => "https://www.taxoffice.example/wps/wcm/connect/nl/toeslagen/content/wat-is-mijn-toetsingsinkomen";

        /// <summary>
        /// With DataSet "A" and Scenario "B", KlantbeeldBaseUrl reads as
        /// {DatalabBaseUrl}/A/B/api/KBD. The derived URLs are computed on every read, so a change
        /// to DatalabBaseUrl, DataSet or Scenario takes effect at once.
        /// </summary>
        public virtual string DatalabBaseUrl { get; set; } = OnServer($"https://datalab.example/SELRANEX");
        public virtual string KlantbeeldBaseUrl => $"{DatalabBaseUrl}/{DataSet}/{Scenario}/api/KBD";
        public virtual string BerichtenBaseUrl => $"{DatalabBaseUrl}/{DataSet}/{Scenario}/api/ARB";
        /// <summary>
        /// Through virtual dispatch this follows whatever KlantbeeldBaseUrl a subclass supplies,
        /// unless the subclass overrides this property too.
        /// </summary>
        public virtual string PoortInMapperBaseUrl => KlantbeeldBaseUrl;

        public virtual string KinderopvangOrganisatieBaseUrl => $"{DatalabBaseUrl}/{DataSet}/{Scenario}/api/KOO";

        public virtual string PVABaseUrl => $"{DatalabBaseUrl}/{DataSet}/{Scenario}/api/PVA";
        /// <summary>
        /// The base returns an empty string, so only an override gives a usable address.
        /// </summary>
        public virtual string BarBaseUrl => string.Empty;
        public virtual string MPOBaseUrl => $"{DatalabBaseUrl}/{DataSet}/{Scenario}/api/MPO";
        public virtual NamedParametersVoorApp ParametersVoorApp { get; set; }

        public virtual bool MNS => true;

        public const string MnsLifecycleResultStorageKey = "MnsLifecycleResult";

		/// <summary>
		/// Presets are off in the base. The three preset values below are defaults:
		/// DateTime.MinValue for the date and null for the two strings.
		/// </summary>
		public virtual bool IsDatalabPresetEnabled => false;

        public virtual DateTime DatalabPresetDatetime => default;
        public virtual string DatalabPresetDataset => default;

        public virtual string DatalabPresetSelectedScenario => default;

        public virtual bool JaarOvergangen => true;
    }
}
