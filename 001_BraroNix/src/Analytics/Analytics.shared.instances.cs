/*
 * Sends analytics calls to two providers, App Center and a Piwik tracker, driven by one shared
 * configuration. InitializeAsync starts App Center and then Piwik, each only when its identifiers
 * are present, and sets a per-provider flag once that provider has started. Each tracking method
 * checks that flag and the matching Enable switch before sending. Each tracking method merges its
 * parameters the same way: a copy of the configured Parameters, overlaid with the call's own
 * values, plus a Configuration entry. ReinitializeAsync updates the held configuration in place,
 * so later calls see the new switches without restarting a provider.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BraroNix.Analytics
{
    internal class AnalyticsInstance
    {
        /// <summary>
        /// Each flag is set only after its provider's startup has completed; while it is false,
        /// every tracking method skips that provider.
        /// </summary>
        private bool _piwikIsInitialized;
        private bool _appCenterIsInitialized;
        /// <summary>
        /// Stays null when PiwikId or PiwikUrl is blank.
        /// </summary>
        private PiwikTracker _piwikTracker;

        internal AnalyticsInstance(AnalyticsConfiguration analyticsConfiguration)
        {
            AnalyticsConfiguration = analyticsConfiguration;
            _appCenterIsInitialized = false;
        }

        internal AnalyticsConfiguration AnalyticsConfiguration { get; private set; }

        internal async Task InitializeAsync()
        {
            // App Center starts first, so an exception from its startup propagates before Piwik is
            // attempted.
            await InitializeAppCenterAsync();
            await InitializePiwikAsync();
        }
        
        internal async Task ReinitializeAsync(AnalyticsConfiguration analyticsConfiguration)
        {
            // Field-by-field copying keeps the PiwikId, PiwikUrl and App Center ids from the first
            // configuration in force. Only the switches, parameters, build configuration and user
            // id change.
            AnalyticsConfiguration.Parameters = analyticsConfiguration.Parameters;
            AnalyticsConfiguration.EnableAppCenterAnalyticsLogging = analyticsConfiguration.EnableAppCenterAnalyticsLogging;
            AnalyticsConfiguration.EnableAppCenterCrashLogging = analyticsConfiguration.EnableAppCenterCrashLogging;
            AnalyticsConfiguration.EnableAppCenterExceptionLogging = analyticsConfiguration.EnableAppCenterExceptionLogging;
            AnalyticsConfiguration.EnablePiwikAnalyticLogging = analyticsConfiguration.EnablePiwikAnalyticLogging;
            AnalyticsConfiguration.EnablePiwikExceptionLogging = analyticsConfiguration.EnablePiwikExceptionLogging;
            AnalyticsConfiguration.BuildConfiguration = analyticsConfiguration.BuildConfiguration;
            AnalyticsConfiguration.AppCenterUserId = analyticsConfiguration.AppCenterUserId;

            // A provider that never started is not started here, even if the new configuration
            // enables it; Piwik is not touched at all.
            if (_appCenterIsInitialized)
            {
                await Microsoft.AppCenter.Analytics.Analytics.SetEnabledAsync(AnalyticsConfiguration.EnableAppCenterAnalyticsLogging).ConfigureAwait(false);
                // Crashes stays enabled when either crash or handled-exception logging is wanted,
                // because TrackHandledExceptionImpl reports through Crashes.TrackError.
                await Microsoft.AppCenter.Crashes.Crashes.SetEnabledAsync(AnalyticsConfiguration.EnableAppCenterCrashLogging || AnalyticsConfiguration.EnableAppCenterExceptionLogging).ConfigureAwait(false);
                // only set the UserId if it is set via config - otherwise there might be an UserId assigned by app from previous runs
                if (!string.IsNullOrEmpty(AnalyticsConfiguration.AppCenterUserId))
                {
                    Microsoft.AppCenter.AppCenter.SetUserId(AnalyticsConfiguration.AppCenterUserId);
                }
            }
        }

        internal void TrackEventImpl(
            string category,
            string action,
            string name = null, 
            float? value = null, 
            IDictionary<string, string> eventParameters = null, 
            IDictionary<int, string> customDimensions = null)
        {
            // Working on a copy keeps per-call values out of the shared configuration dictionary.
            var parameters = AnalyticsConfiguration.Parameters != null ? new Dictionary<string,string>(AnalyticsConfiguration.Parameters) : new Dictionary<string, string>();

            if (eventParameters != null)
            {
                foreach (var eventParameter in eventParameters)
                {
                    // Indexer assignment lets a call override a configured key, e.g. configured
                    // {A=1} plus event {A=2} gives A=2.
                    parameters[eventParameter.Key] = eventParameter.Value;
                }   
            }
            // Written after the merge, so it replaces any caller value under the key
            // Configuration.
            parameters["Configuration"] = AnalyticsConfiguration.BuildConfiguration;
            
            if (_piwikIsInitialized)
            {
                if (AnalyticsConfiguration?.EnablePiwikAnalyticLogging ?? false)
                {
                    _piwikTracker.TrackEvent(category, action, name, value, parameters, customDimensions);
                }
            }

            if (_appCenterIsInitialized)
            {
                if (AnalyticsConfiguration?.EnableAppCenterAnalyticsLogging ?? false)
                {
                    // App Center takes action as the event name, with category, name and value
                    // folded into the properties. For a null float? value, value.ToString() gives
                    // an empty string.
                    var appcenterEventParameters=new Dictionary<string, string>(parameters)
                    {
                        ["category"] = category,
                        ["name"] = name,
                        ["value"] = value.ToString(),
                    };
                    Microsoft.AppCenter.Analytics.Analytics.TrackEvent(action,appcenterEventParameters);
                }
            }

        }

        internal void TrackPageImpl(string screenname, IDictionary<string, string> eventParameters, IDictionary<int, string> customDimensions = null)
        {
            var parameters = AnalyticsConfiguration.Parameters != null ? new Dictionary<string,string>(AnalyticsConfiguration.Parameters) : new Dictionary<string, string>();
            if (eventParameters != null)
            {
                foreach (var eventParameter in eventParameters)
                {
                    parameters[eventParameter.Key] = eventParameter.Value;
                }
            }
            parameters["Configuration"] = AnalyticsConfiguration.BuildConfiguration;
            
            if (_piwikIsInitialized)
            {
                if (AnalyticsConfiguration?.EnablePiwikAnalyticLogging ?? false)
                {
                    // The screen name becomes a one-element action name with no event category, so
                    // ConvertEvent sends it without e_c/e_a fields.
                    _piwikTracker.TrackEvent(new []{screenname}, parameters, customDimensions);
                }
            }
            if (_appCenterIsInitialized)
            {
                if (AnalyticsConfiguration?.EnableAppCenterAnalyticsLogging ?? false)
                {
                    // Only the caller's eventParameters are sent here, without the configured
                    // Parameters or the Configuration entry, under the event name
                    // Page.<screenname>.
                    Microsoft.AppCenter.Analytics.Analytics.TrackEvent("Page." + screenname, eventParameters);
                }
            }
        }

        internal void TrackHandledExceptionImpl(Exception exception, IDictionary<string, string> exceptionParameters = null)
        {
            var parameters = AnalyticsConfiguration.Parameters != null ? new Dictionary<string,string>(AnalyticsConfiguration.Parameters) : new Dictionary<string, string>();

            if (exceptionParameters != null)
            {
                foreach (var eventParameter in exceptionParameters)
                {
                    parameters[eventParameter.Key] = eventParameter.Value;
                } 
            }
            parameters["Configuration"] = AnalyticsConfiguration.BuildConfiguration;
            
            if (_piwikIsInitialized)
            {
                if (AnalyticsConfiguration?.EnablePiwikExceptionLogging ?? false)
                {
                    // Piwik receives the exception as an ordinary event: category Exceptions, the
                    // message as action, and the stack trace as one more parameter. ConvertEvent
                    // keeps only five custom parameters, so with several configured parameters the
                    // stacktrace entry can be dropped.
                    var piwikParameters=new Dictionary<string, string>(parameters)
                    {
                        ["stacktrace"] = exception.StackTrace,
                    };
                    _piwikTracker.TrackEvent("Exceptions", exception.Message, parameters: piwikParameters);
                }
            }
            if (_appCenterIsInitialized)
            {
                if (AnalyticsConfiguration?.EnableAppCenterExceptionLogging ?? false)
                {
                    // App Center gets the merged parameters without a stacktrace entry; TrackError
                    // takes the exception object itself.
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(exception, parameters);
                }
            }
        }

        internal async Task ResetVisitorIdAsync()
        {
            // Uses the same blank-id test that decided in InitializePiwikAsync whether
            // _piwikTracker was created.
            if (string.IsNullOrWhiteSpace(AnalyticsConfiguration.PiwikId) || string.IsNullOrWhiteSpace(AnalyticsConfiguration.PiwikUrl))
            {
                return;
            }

            await _piwikTracker.SetVisitorAsync(true);
        }
        
        private async Task InitializePiwikAsync()
        {
            if (string.IsNullOrWhiteSpace(AnalyticsConfiguration.PiwikId) || string.IsNullOrWhiteSpace(AnalyticsConfiguration.PiwikUrl))
            {
                return;
            }
            
            _piwikTracker = new PiwikTracker(AnalyticsConfiguration.PiwikId, AnalyticsConfiguration.PiwikUrl);
            // The user agent is resolved before the tracker initializes, and the flag is set only
            // after both awaits have completed.
            await _piwikTracker.InitializeAsync(await GetPiwikUserAgent());
            _piwikIsInitialized = true;
        }

        private async Task InitializeAppCenterAsync()
        {
            if (string.IsNullOrWhiteSpace(AnalyticsConfiguration.AndroidAppCenterId))
            {
                return;
            }
            
            // Only the Android App Center id is passed; IosAppCenterId is not read anywhere in
            // this class.
            Microsoft.AppCenter.AppCenter.Start($"android={AnalyticsConfiguration.AndroidAppCenterId};", 
                typeof(Microsoft.AppCenter.Analytics.Analytics),
                typeof(Microsoft.AppCenter.Crashes.Crashes));

            // only set the UserId if it is set via config - otherwise there might be an UserId assigned by app from previous runs
            if (!string.IsNullOrEmpty(AnalyticsConfiguration.AppCenterUserId))
            {
                Microsoft.AppCenter.AppCenter.SetUserId(AnalyticsConfiguration.AppCenterUserId);
            }
            // Both services are switched per the configuration before _appCenterIsInitialized is
            // set, so no tracking call reaches App Center before that.
            await Microsoft.AppCenter.Analytics.Analytics.SetEnabledAsync(AnalyticsConfiguration.EnableAppCenterAnalyticsLogging).ConfigureAwait(false);
            await Microsoft.AppCenter.Crashes.Crashes.SetEnabledAsync(AnalyticsConfiguration.EnableAppCenterCrashLogging || AnalyticsConfiguration.EnableAppCenterExceptionLogging).ConfigureAwait(false);
            _appCenterIsInitialized = true;
        }

        /// <summary>
        /// Returned as a completed Task to fit the await in InitializePiwikAsync; the property
        /// lookup itself is synchronous.
        /// </summary>
        private Task<string> GetPiwikUserAgent()
        {
            // Appends a library marker to the system HTTP user agent. If the property is unset,
            // the result is just " BraroNix_Android".
            return Task.FromResult(Java.Lang.JavaSystem.GetProperty("http.agent") + " BraroNix_Android");
        }
    }
}
