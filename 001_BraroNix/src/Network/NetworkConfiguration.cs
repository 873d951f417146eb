using System;

namespace BraroNix.Network
{
    /// <summary>
    /// Settings read when a handler or client is created. Changing a property later has no effect
    /// until UpdateDefaultNetworkConfiguration is called.
    /// </summary>
    public class NetworkConfiguration
    {
        /// <summary>
        /// Gets or sets a value of time span that represents the number of seconds to wait before timing out the HTTP call. The default value is 60 seconds.
        /// </summary>
        public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(60);

        /// <summary>
        /// Gets or sets a <see cref="bool"/> indicating whether the request should be followed. The default value is <code>true</code>
        /// </summary>
        public bool AllowAutoRedirect { get; set; } = true;

        /// <summary>
        /// Gets or sets a <see cref="bool"/> indicating whether caching for sensitive content is enabled. The default value is <code>true</code>
        /// </summary>
        public bool DisableCaching { get; set; } = true;
    }

    public static class NetworkConfigurationExtensions
    {
        /// <summary>
        /// Makes a deep copy of a given <see cref="NetworkConfiguration"/> object.
        /// </summary>
        public static NetworkConfiguration DeepCopy(this NetworkConfiguration networkConfiguration)
        {
            // Timeout is rebuilt from TotalSeconds, a double. FromSeconds rounds to whole
            // milliseconds, so 1.2345 s becomes 1.235 s.
            return (new NetworkConfiguration
            {
                Timeout = TimeSpan.FromSeconds(networkConfiguration.Timeout.TotalSeconds),
                AllowAutoRedirect = networkConfiguration.AllowAutoRedirect,
                DisableCaching = networkConfiguration.DisableCaching
            });
        }
    }
}
