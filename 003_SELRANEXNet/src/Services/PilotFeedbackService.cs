namespace SELRANEX.Net.Services
{
    using System;
    using System.Threading.Tasks;
    using BraroNix.Analytics;
    using SELRANEX.Net.Resources;
    using SELRANEX.Net.View.Pages.Framework;
    using SELRANEX.Net.View.Pages.Info;
    using SELRANEX.Net.View.ViewModels.Info;
    using Xamarin.Forms;

    /// <summary>
    /// Asks pilot users for their opinion (the survey page) once they have seen the childcare
    /// overview a few times. A user who opened or finished the survey is not asked again, and the
    /// question is repeated a limited number of times, some days apart.
    /// </summary>
    public class PilotFeedbackService : IPilotFeedbackService
    {
        private const int ShownToeslagenViewsBeforeAsking = 3;
        private const int MaximumTimesAsked = 2;
        private static readonly TimeSpan TimeBetweenAsking = TimeSpan.FromDays(7);

        private readonly ISettingsService _settingsService;

        public PilotFeedbackService(ISettingsService settingsService)
        {
            _settingsService = settingsService;
        }

        public void RegisterShowingToeslagenView()
        {
            _settingsService.ShownToeslagenViewCount++;
        }

        /// <summary>
        /// The question counts as asked before it is shown, so a second call while it is open
        /// does not ask again.
        /// </summary>
        public async Task AskFeedbackIfNeededAsync(INavigation navigation)
        {
            if (_settingsService.IsPilotFeedbackPageShown
                || _settingsService.IsPilotFeedbackFinishPageShown
                || _settingsService.ShownToeslagenViewCount < ShownToeslagenViewsBeforeAsking
                || _settingsService.AskedPilotFeedbackCount >= MaximumTimesAsked
                || DateTime.UtcNow - _settingsService.AskedPilotFeedbackUtcTime < TimeBetweenAsking)
            {
                return;
            }

            _settingsService.AskedPilotFeedbackCount++;
            _settingsService.AskedPilotFeedbackUtcTime = DateTime.UtcNow;
            Analytics.TrackEvent(AnalyticsCategories.FeedbackPilot, AnalyticsActions.FeedbackVerzoekGedaan);

            if (await Dialogs.ConfirmAsync(Resources.LA328, Resources.LA325, Resources.KN001, Resources.KN002))
            {
                Analytics.TrackEvent(AnalyticsCategories.FeedbackPilot, AnalyticsActions.FeedbackVerzoekGeaccepteerd);
                _settingsService.IsPilotFeedbackPageShown = true;
                await navigation.PushAsync(new EnquetePage { BindingContext = new EnqueteViewModel() });
            }
            else
            {
                Analytics.TrackEvent(AnalyticsCategories.FeedbackPilot, AnalyticsActions.FeedbackVerzoekAfgewezen);
            }
        }
    }
}
