using System;

namespace SELRANEX.Net.Services
{
    /// <summary>
    /// Every member except AppInfoVersionString has a setter, so implementations store these values
    /// rather than compute them.
    /// </summary>
    public interface IFeedbackServiceProperties
    {
        int AppOpenedCounter { get; set; }

        int UniqueDaysCounter { get; set; }

        int SuccesfulChangesCounter { get; set; }

        DateTime LastUpdated { get; set; }

        DateTime ResetCountersDate { get; set; }

        string LastVersionString { get; set; }

        /// <summary>
        /// The version string the App returns
        /// Override this to change the way the assembly information is accessed
        /// </summary>
        string AppInfoVersionString { get; }

        /// <summary>
        /// Whether this App Version has already received a Review Request
        /// </summary>
        bool ReviewRequestedForThisVersion { get; set; }
    }
}
