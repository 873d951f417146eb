using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using Android.App;
using Android.OS;
using BraroNix.Configuration;
using BraroNix.Internal;
using BraroNix.Logging;
using BraroNix.Network;

namespace BraroNix
{
    /// <summary>
    /// Entry point of the library: Initialize must run before Network, Notification, PinServer and Analytics are
    /// used, because their defaults, storage and logger come from it.
    /// </summary>
    public static class BraroNix
    {
        static InternalDatabase _internalDatabase;

        internal static ILogger Logger { get; private set; }

        internal static LogLevel LogLevel { get; private set; }

        /// <summary>
        /// Until Initialize runs, a configuration with every HTTP logging flag off applies.
        /// </summary>
        internal static BraroNixConfiguration Configuration { get; private set; } = new BraroNixConfiguration(null, false);

        /// <summary>
        /// The pins in force: none when pinning is disabled or no pin configuration was given.
        /// </summary>
        internal static IList<PinEntry> ActivePins =>
            Configuration.PinConfiguration?.DisableSSLPinning == true ? null : Configuration.PinConfiguration?.Pins;

        /// <summary>
        /// The library's own requests (lifecycle check, pinning check) use this configuration and client.
        /// </summary>
        internal static NetworkConfiguration InternalNetworkConfiguration { get; private set; }

        internal static HttpClient InternalHttpClient { get; private set; }

        /// <summary>
        /// A host outside every pin configuration, used to show that pinning rejects what it does not know.
        /// </summary>
        internal static string SSLPinningDomain => "unpinned.braronix.example";

        /// <summary>
        /// Holds SecureValueStorage and HardwareValueStorage values, keyed with the internal-storage password.
        /// </summary>
        internal static InternalDatabase InternalDatabase =>
            InternalHelpers.ReturnValueOrThrowIfNotInitialized(typeof(BraroNix), _internalDatabase, _internalDatabase);

        /// <summary>
        /// Runs on every OnCreate of the activity; a later call applies the new configuration and activity.
        /// </summary>
        public static void Initialize(Activity activity, Bundle bundle, BraroNixConfiguration configuration, ILogger logger)
        {
            Configuration = configuration ?? throw new ArgumentNullException(nameof(configuration));
            Logger = logger;
            LogLevel = configuration.LogLevel;
            SystemInfo.SystemInfo.CurrentActivity = activity;

            Network.Network.DefaultNetworkConfiguration = configuration.DefaultNetworkConfiguration ?? new NetworkConfiguration();
            Network.Network.DefaultHttpMessageHandler = Network.Network.CreateHttpMessageHandler();
            Network.Network.DefaultHttpClient = Network.Network.CreateHttpClient(httpMessageHandler: Network.Network.DefaultHttpMessageHandler);
            InternalNetworkConfiguration = new NetworkConfiguration();
            InternalHttpClient = Network.Network.CreateHttpClient(InternalNetworkConfiguration);

            Database.Database.InitializeSqlCipher();
            _internalDatabase?.Dispose();
            _internalDatabase = new InternalDatabase();
            _internalDatabase.Initialize(Path.Combine(Xamarin.Essentials.FileSystem.AppDataDirectory, "BraroNix.db"),
                configuration.InternalStoragePassword, configuration.WipeInvalidInternalDatabase);
        }
    }
}
