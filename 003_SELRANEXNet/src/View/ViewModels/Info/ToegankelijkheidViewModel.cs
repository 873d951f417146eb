/*
 * Exposes three commands for the accessibility info page, each opening a fixed external web page.
 * Each command is wrapped by AnalyticsCommandFromTask under its own property name. The shared
 * OpenExternalLink helper records an external-link event with a per-link action before launching
 * the URL.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using BraroNix.Analytics;
using SELRANEX.Net.Resources;
using SELRANEX.Net.View.Pages.Framework;
using SELRANEX.Net.View.ViewModels.Framework;
using Xamarin.Essentials;

namespace SELRANEX.Net.View.ViewModels.Info
{
	public class ToegankelijkheidViewModel : AbstractViewModel
	{
		public ToegankelijkheidViewModel() : base(null)
		{
		}

		/// <summary>
		/// Expression-bodied, so every read of this property builds a new command object.
		/// </summary>
		public ICommand ToegankelijkheidBinnenMiritecCommand =>
			AnalyticsCommandFromTask(nameof(ToegankelijkheidBinnenMiritecCommand), async obj => await OpenExternalLink("DigitaleToegankelijkheid", "https://www.taxoffice.example/digitale-toegankelijkheid"));

		public ICommand ToegankelijkheidsVerklaringCommand =>
			AnalyticsCommandFromTask(nameof(ToegankelijkheidsVerklaringCommand), async obj => await OpenExternalLink("Toegankelijkheidsverklaring", "https://www.toegankelijkheidsverklaring.nl/register/4348"));

		public ICommand ToegankelijkheidsOnderzoekCommand =>
			AnalyticsCommandFromTask(nameof(ToegankelijkheidsOnderzoekCommand), async obj => await OpenExternalLink("Toegankelijkheidsonderzoek", "https://www.taxoffice.example/onderzoeksrapport-toegankelijkheid-apps"));

		private static async Task OpenExternalLink(string analyticsAction, string url)
		{
			try
			{
				Analytics.TrackEvent("ExterneLink", analyticsAction);
				await Launcher.OpenAsync(url);
			}
			catch (FeatureNotSupportedException)
			{
				// If the device cannot open links, this shows the same alert the open-source page
				// uses.
				await Dialogs.AlertAsync(Resources.Resources.IN052, Resources.Resources.FO043, Resources.Resources.KN005, null);
			}
		}
	}
}
