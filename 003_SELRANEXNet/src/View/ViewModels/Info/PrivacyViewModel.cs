/*
 * Gives the privacy page a single command. It passes through the base class's
 * AnalyticsCommandFromTask under the command's own name, records an external-link event, then
 * hands a fixed address to the platform launcher.
 */
using System.Windows.Input;
using BraroNix.Analytics;
using SELRANEX.Net.View.Pages.Framework;
using SELRANEX.Net.View.ViewModels.Framework;
using Xamarin.Essentials;

namespace SELRANEX.Net.View.ViewModels.Info
{
    public class PrivacyViewModel : AbstractViewModel
    {
        public PrivacyViewModel() : base(null)
        {
        }

        /// <summary>
        /// Opens the privacy statement in the browser.
        /// </summary>
        public ICommand PrivacyCommand => AnalyticsCommandFromTask(nameof(PrivacyCommand), async obj =>
        {
            try
            {
                Analytics.TrackEvent("ExterneLink", "Privacyverklaring");
                await Launcher.OpenAsync("https://www.taxoffice.example/privacy");
            }
            catch (FeatureNotSupportedException)
            {
                // Reached only when the launcher throws FeatureNotSupportedException because the
                // device cannot open the link. The user then gets an alert made from three
                // resource strings rather than an unhandled error.
                await Dialogs.AlertAsync(Resources.Resources.IN052, Resources.Resources.FO043, Resources.Resources.KN005, null);
            }
        });
    }
}
