/*
 * Static entry point for analytics that holds one AnalyticsInstance and forwards each call to it.
 * InitializeAsync must run first: it creates the instance, awaits provider startup, then replays
 * handled exceptions that were reported before that point. The tracking, configuration and
 * visitor-reset calls are guarded by InternalHelpers.ThrowIfNotInitialized. TrackHandledException
 * is the exception: it buffers instead of going through that guard.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BraroNix.Internal;

namespace BraroNix.Analytics
{
    public static class Analytics
    {
        private static AnalyticsInstance _analytics;
// needed because initialization can get triggered out of order due to async calls
        private static List<(Exception exception, IDictionary<string, string> parameters)> _bufferedExceptions 
            = new List<(Exception exception, IDictionary<string, string> parameters)>();

        public static bool IsInitialized => _analytics != null;

        public static async Task InitializeAsync(AnalyticsConfiguration analyticsConfiguration)
        {
            // A second call is logged and ignored, and its configuration is not applied;
            // UpdateConfigurationAsync is the path that changes settings afterwards.
            if (_analytics != null)
            {
                Logging.Logging.InternalLog(Logging.LogLevel.Warning,"Analytics has already been initialized, calling this method again will not do anything.");
                return;
            }

            if (analyticsConfiguration == null)
            {
                throw new ArgumentNullException(nameof(analyticsConfiguration),
                    "AnalyticsConfiguration is required");
            }

            // _analytics is assigned before the await, so IsInitialized is already true while the
            // providers start. Exceptions tracked in that window go straight to the instance and
            // reach only the providers whose startup has finished.
            _analytics = new AnalyticsInstance(analyticsConfiguration);

            await _analytics.InitializeAsync();

            // Each replayed exception goes through TrackHandledException, which now sees
            // IsInitialized and forwards it, so the list is not added to while it is being
            // enumerated.
            foreach((Exception exception, IDictionary<string, string> parameters) tupel in _bufferedExceptions)
            {
                TrackHandledException(tupel.exception, tupel.parameters);
            }

            // Clearing after the loop keeps the buffered exceptions from being replayed a second
            // time.
            _bufferedExceptions.Clear();
        }

        public static void TrackEvent(string category, string action, string name = null, float? value = null, IDictionary<string, string> parameters = null, IDictionary<int, string> dimensions = null)
        {
            InternalHelpers.ThrowIfNotInitialized(typeof(Analytics), _analytics);
            _analytics.TrackEventImpl(category, action, name, value, parameters, dimensions);
        }

        public static void TrackPage(string screenname, IDictionary<string, string> parameters = null, IDictionary<int, string> dimensions = null)
        {
            InternalHelpers.ThrowIfNotInitialized(typeof(Analytics), _analytics);
            _analytics.TrackPageImpl(screenname, parameters, dimensions);
        }
        
        /// <summary>
        /// This call skips the initialization guard. Before InitializeAsync has set _analytics, the
        /// exception and its parameters are kept in _bufferedExceptions in arrival order.
        /// </summary>
        public static void TrackHandledException(Exception exception, IDictionary<string, string> parameters = null)
        { 
            if (IsInitialized)
            {
                _analytics.TrackHandledExceptionImpl(exception, parameters);
                return;
            }
            
            _bufferedExceptions.Add((exception: exception, parameters: parameters));
        }

        public static AnalyticsConfiguration GetCurrentConfiguration()
        {
            InternalHelpers.ThrowIfNotInitialized(typeof(Analytics), _analytics);
            return _analytics.AnalyticsConfiguration;
        }

        /// <summary>
        /// Null is checked before initialization, so a null argument raises ArgumentNullException
        /// even when Analytics was never initialized.
        /// </summary>
        public static Task UpdateConfigurationAsync(AnalyticsConfiguration configuration)
        {
            if (configuration == null)
            {
                throw new ArgumentNullException(nameof(configuration),
                    "AnalyticsConfiguration is required.");
            }
            InternalHelpers.ThrowIfNotInitialized(typeof(Analytics), _analytics);
            // The instance copies the new values into its existing configuration object instead of
            // replacing it.
            return _analytics.ReinitializeAsync(configuration);
        }
        
        public static Task ResetVisitorIdAsync()
        {
            InternalHelpers.ThrowIfNotInitialized(typeof(Analytics), _analytics);
            return _analytics.ResetVisitorIdAsync();
        }
    }
}
