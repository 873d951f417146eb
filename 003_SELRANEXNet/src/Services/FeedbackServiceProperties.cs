/*
 * Persists the feedback counters, dates and review flag in Xamarin.Essentials Preferences, so they
 * survive app restarts. Each property reads or writes one key named after itself on every access,
 * with no caching; unset keys give 0, DateTime.MinValue or false.
 */
namespace SELRANEX.Net.Services
{
    using Xamarin.Essentials;

    public class FeedbackServiceProperties : IFeedbackServiceProperties
    {
        public int AppOpenedCounter
        {
            get
            {
                return Preferences.Get("AppOpenedCounter", 0);
            }
            set
            {
                Preferences.Set("AppOpenedCounter", value);
            }
        }

        public int UniqueDaysCounter
        {
            get
            {
                return Preferences.Get("UniqueDaysCounter", 0);
            }
            set
            {
                Preferences.Set("UniqueDaysCounter", value);
            }
        }

        public int SuccesfulChangesCounter
        {
            get
            {
                return Preferences.Get("SuccesfulChangesCounter", 0);
            }
            set
            {
                Preferences.Set("SuccesfulChangesCounter", value);
            }
        }

        public System.DateTime LastUpdated
        {
            get
            {
                // MinValue before the first open makes that open count as a new day in
                // FeedbackService.AppOpened.
                return Preferences.Get("LastUpdated", System.DateTime.MinValue);
            }
            set
            {
                Preferences.Set("LastUpdated", value);
            }
        }

        public System.DateTime ResetCountersDate
        {
            get
            {
                // MinValue here is what FeedbackService.ResetCountersDate checks to choose the
                // five-day first period.
                return Preferences.Get("ResetCountersDate", System.DateTime.MinValue);
            }
            set
            {
                Preferences.Set("ResetCountersDate", value);
            }
        }

        public string LastVersionString
        {
            get
            {
                // Defaults to the installed version, so on a first run FeedbackService.AppOpened
                // sees no version change.
                return Preferences.Get("LastVersionString", AppInfo.VersionString);
            }
            set
            {
                Preferences.Set("LastVersionString", value);
            }
        }

        public bool ReviewRequestedForThisVersion
        {
            get
            {
                return Preferences.Get("ReviewRequestedForThisVersion", false);
            }
            set
            {
                Preferences.Set("ReviewRequestedForThisVersion", value);
            }
        }

        /// <summary>
        /// Read live from the platform and never stored; AppOpened copies it into LastVersionString
        /// after each open.
        /// </summary>
        public string AppInfoVersionString
        {
            get
            {
                return AppInfo.VersionString;
            }
        }
    }
}
