/*
 * Holds the settings read by AnalyticsInstance: provider ids, per-provider enable switches that
 * all default to true, extra parameters merged into each tracked call, the build configuration and
 * the App Center user id.
 */
using System.Collections.Generic;

namespace BraroNix.Analytics
{
    public class AnalyticsConfiguration
    {
        public Dictionary<string, string> Parameters { get; set; }

        public bool EnablePiwikAnalyticLogging { get; set; } = true;

        public bool EnablePiwikExceptionLogging { get; set; } = true;
        
        public bool EnableAppCenterAnalyticsLogging { get; set; } = true;
        
        public bool EnableAppCenterExceptionLogging { get; set; } = true;
        
        public bool EnableAppCenterCrashLogging { get; set; } = true;
        
        public string BuildConfiguration { get; set; }
        
        public string IosAppCenterId { get; set; }
        
        public string AndroidAppCenterId { get; set; }
        
        /// <summary>
        /// Piwik is started only when both PiwikId and PiwikUrl are non-blank.
        /// </summary>
        public string PiwikId { get; set; }
        
        public string PiwikUrl { get; set; }
        
        public string AppCenterUserId { get; set; }
       
    }
}
