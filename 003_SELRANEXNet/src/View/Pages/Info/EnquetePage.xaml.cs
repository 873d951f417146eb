/*
 * Checks each page the WebView loads for a marker text, and when it appears, marks the feedback
 * finish page as shown in settings and sends an analytics event.
 */
using BraroNix.Analytics;
using Xamarin.Forms;
using SELRANEX.Net.Services;
using SELRANEX.Net.View.Pages.Framework;
using Xamarin.Forms.Xaml;

namespace SELRANEX.Net.View.Pages.Info
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class EnquetePage : MasterPage
	{
		public EnquetePage()
		{
			InitializeComponent();
		}

		private readonly string _enqueteFinalPageContent = "Bedankt voor uw deelname";

		private async void WebView_OnNavigated(object sender, WebNavigatedEventArgs e)
		{
			if (sender is WebView webView)
			{
				// Reads the loaded page's body markup through script; the result may be null.
				var content = await webView.EvaluateJavaScriptAsync("document.body.innerHTML");
				// A plain substring match, so every navigation to a matching page sets the flag
				// and sends the event again.
				if (content != null && content.Contains(_enqueteFinalPageContent))
				{
					ServiceContainer
						.Resolve<ISettingsService>().IsPilotFeedbackFinishPageShown = true;

					Analytics.TrackEvent("FeedbackPilot", "FeedbackAfgerond");
				}
			}
		}
	}
}
