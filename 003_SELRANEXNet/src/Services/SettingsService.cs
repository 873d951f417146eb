/*
 * Keeps the pilot feedback counters, flags and the time feedback was last asked in the app's
 * key-value preferences, so they survive restarts; nothing is held in the object itself, so every
 * instance reads and writes the same stored values.
 */
namespace SELRANEX.Net.Services
{
    using System;
    using SELRANEX.Net.Resources;
    using Xamarin.Essentials;

    /// <summary>
    /// The pilot feedback settings, each read from and written to Preferences directly.
    /// </summary>
    public class SettingsService : ISettingsService
    {
        public int ShownToeslagenViewCount
        {
            // Returns 0 when the key was never written, so a fresh install starts at zero views.
            get => Preferences.Get(Constants.KeyShownToeslagenViewCount, 0);
            set => Preferences.Set(Constants.KeyShownToeslagenViewCount, value);
        }

        public int AskedPilotFeedbackCount
        {
            get => Preferences.Get(Constants.KeyAskedPilotFeedbackCount, 0);
            set => Preferences.Set(Constants.KeyAskedPilotFeedbackCount, value);
        }

        public bool IsPilotFeedbackPageShown
        {
            // False until something sets it, so on a fresh install the feedback page counts as not
            // yet shown.
            get => Preferences.Get(Constants.KeyIsPilotFeedbackPageShown, false);
            set => Preferences.Set(Constants.KeyIsPilotFeedbackPageShown, value);
        }

        public bool IsPilotFeedbackFinishPageShown
        {
            get => Preferences.Get(Constants.KeyIsPilotFeedbackFinishPageShown, false);
            set => Preferences.Set(Constants.KeyIsPilotFeedbackFinishPageShown, value);
        }

        /// <summary>
        /// MinValue until feedback was asked for the first time.
        /// </summary>
        public DateTime AskedPilotFeedbackUtcTime
        {
            get => Preferences.Get(Constants.KeyAskedPilotFeedbackUtcTime, DateTime.MinValue);
            set => Preferences.Set(Constants.KeyAskedPilotFeedbackUtcTime, value);
        }
    }
}
