/*
 * Read-write pilot feedback settings: view and ask counts, the last UTC ask time, and page-shown
 * flags.
 */
using System;

namespace SELRANEX.Net.Services
{
    public interface ISettingsService
    {
        int ShownToeslagenViewCount { get; set; }

        int AskedPilotFeedbackCount { get; set; }

        bool IsPilotFeedbackPageShown { get; set; }

        bool IsPilotFeedbackFinishPageShown { get; set; }

        DateTime AskedPilotFeedbackUtcTime { get; set; }
    }
}
