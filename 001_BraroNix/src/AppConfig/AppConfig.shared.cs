using System;
using System.Collections.Generic;
using System.Linq;

namespace BraroNix.AppConfig
{
    /// <summary>
    /// Provides access to settings and runtime restrictions specific to the application
    /// </summary>
    public static partial class AppConfig
    {
        /// <summary>
        /// Set once the restrictions-changed receiver is registered, so the first read of
        /// restrictions registers it and later reads do not register it again.
        /// </summary>
        private static bool _initialized = false;

        /// <summary>
        /// Indicated that settings or restrictions changed.
        /// </summary>
        public static event EventHandler Changed;

        /// <summary>
        /// The sender is null because the class is static. It is raised from the broadcast
        /// receiver.
        /// </summary>
        static void OnChanged() => Changed?.Invoke(null, EventArgs.Empty);

        /// <summary>
        /// Determines whether AppConfig is available
        /// On Android this will return true when AppConfigs is present (SDK might remove it)
        /// </summary>
        public static bool IsAvailable
        {
            get { return GetIsAvailable(); }
        }

        /// <summary>
        /// Retreive an specific value from the app config.
        /// </summary>
        /// <returns><c>true</c>, if the key exists. <c>false</c> otherwise.</returns>
        /// <param name="key">The key to search for</param>
        /// <param name="value">The value. This value will be cast to string</param>
       public static bool TryGetValue(string key, out string value)
        {
            // Throws NotSupportedException when the platform returns no restrictions bundle, so
            // check IsAvailable first.
            return TryGetNativeValue(key, out value);
        }
       
        /// <summary>
        /// Gets all the values in the app config
        /// </summary>
        /// <returns>The key/values enumerable.</returns>
        public static IEnumerable<(string key, string value)> GetAll()
        {
            return GetAllNative();
        }
    }
}
