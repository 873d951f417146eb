/*
 * Tracks app usage in persisted counters to decide when to show a feedback popup that leads to a
 * store review request. AppOpened resets the counters on a new app version or a passed reset date,
 * then counts opens and distinct days; SuccesfulChange counts changes and may push the popup;
 * RequestReview marks this version as asked. The time comes from DateTimeService, so tests can fix
 * it.
 */
namespace SELRANEX.Net.Services
{
    using SELRANEX.Net.Resources;
    using SELRANEX.Net.View.Pages;
    using SELRANEX.Net.View.ViewModels;
    using Plugin.StoreReview;
    using Rg.Plugins.Popup.Services;

    public class FeedbackService
    {
        private const string PACKAGE_NAME = "YOUR_PACKAGE_NAME";
        private const string PACKAGE_ID = "YOUR_APP_STORE_ID";

        private readonly IFeedbackServiceProperties _properties;

        public FeedbackService(IFeedbackServiceProperties properties)
        {
            _properties = properties;
        }

        public FeedbackService()
        {
            _properties = new FeedbackServiceProperties();
        }

        public void AppOpened()
        {
            // && binds tighter than ||, so this resets on a version change, or once the reset date
            // is reached while the last open came before it. Example: reset date the 10th, last
            // open the 8th, now the 11th resets; LastUpdated then becomes the 11th, so later opens
            // do not reset again.
            if (!_properties.LastVersionString.Equals(_properties.AppInfoVersionString)
                    || DateTimeService.Instance.Now >= _properties.ResetCountersDate && _properties.LastUpdated < _properties.ResetCountersDate)
            {
                ResetValues();
            }

            _properties.AppOpenedCounter++;
            // A new day counts only if the previous open fell on an earlier calendar date; the
            // very first open counts, as LastUpdated starts at DateTime.MinValue.
            if (_properties.LastUpdated.Date < DateTimeService.Instance.Now.Date)
            {
                // First time this day
                _properties.UniqueDaysCounter++;
            }

            _properties.LastVersionString = _properties.AppInfoVersionString;
            _properties.LastUpdated = DateTimeService.Instance.Now;
        }

        public async void SuccesfulChange()
        {
            _properties.SuccesfulChangesCounter++;
            if (_properties.SuccesfulChangesCounter >= 2
                && _properties.AppOpenedCounter >= 3
                && _properties.UniqueDaysCounter >= 2
                && !_properties.ReviewRequestedForThisVersion)
            {
                // While no reset date has been set it is DateTime.MinValue, so this check passes.
                if (DateTimeService.Instance.Now.Date >= _properties.ResetCountersDate.Date)
                {
                    FeedbackPopupViewModel viewModel = new FeedbackPopupViewModel()
                    {
                        Title = Resources.LA115,
                        Text = Resources.LA116,
                        OkButtonText = Resources.KN007
                    };
                    FeedbackPopupPage feedbackPopup = new FeedbackPopupPage(viewModel);
                    await PopupNavigation.Instance.PushAsync(feedbackPopup, true);
                }
            }
        }

        public virtual async void RequestReview(bool question = true)
        {
            await CrossStoreReview.Current.RequestReview(false);
            _properties.ReviewRequestedForThisVersion = true;
        }

        public void ResetCountersDate()
        {
            // The first call sets a date five days ahead; each later call moves it fifty days
            // ahead.
            if (_properties.ResetCountersDate == System.DateTime.MinValue)
            {
                _properties.ResetCountersDate = DateTimeService.Instance.Now.AddDays(5);
            }
            else
            {
                _properties.ResetCountersDate = DateTimeService.Instance.Now.AddDays(50);
            }
        }

        public void ReviewRequestedForThisVersion(bool requested)
        {
            _properties.ReviewRequestedForThisVersion = requested;
        }

        private void ResetValues()
        {
            _properties.AppOpenedCounter = 0;
            _properties.UniqueDaysCounter = 0;
            _properties.SuccesfulChangesCounter = 0;
            _properties.ReviewRequestedForThisVersion = false;
        }
    }
}
