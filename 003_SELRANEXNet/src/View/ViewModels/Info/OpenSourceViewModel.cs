/*
 * Backs a modal page that lists open-source libraries. The list is taken from OpenSourceLibraries
 * once, in the constructor, and two commands let the page close itself or open a license link.
 * Opening a link first records an analytics event, then hands the URL to the platform launcher. If
 * the device cannot open it, an alert dialog is shown instead.
 */
using System.Collections.Generic;
using System.Windows.Input;
using BraroNix.Analytics;
using SELRANEX.Net.Data.Entities;
using SELRANEX.Net.Resources;
using SELRANEX.Net.View.Pages.Framework;
using SELRANEX.Net.View.ViewModels.Framework;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SELRANEX.Net.View.ViewModels.Info
{
	public class OpenSourceViewModel : AbstractViewModel
	{
		private List<Bibliotheek> libraries;
		private ICommand closePageCommand;
		private ICommand licenseClickedCommand;

		public OpenSourceViewModel() : base(null)
		{
			Libraries = OpenSourceLibraries.Libraries;
			ClosePageCommand = new Command(ClosePage);
			// The command parameter is the license URL.
			LicenseClickedCommand = new Command<string>(url => OpenLicenseUrl(url));
		}

		public List<Bibliotheek> Libraries
		{
			get { return libraries; }
			set
			{
				if (Equals(libraries, value))
					return;

				libraries = value;
				OnPropertyChanged(nameof(Libraries));
			}
		}

		public ICommand ClosePageCommand
		{
			get { return closePageCommand; }
			set
			{
				if (Equals(closePageCommand, value))
					return;

				closePageCommand = value;
				OnPropertyChanged(nameof(ClosePageCommand));
			}
		}

		public ICommand LicenseClickedCommand
		{
			get { return licenseClickedCommand; }
			set
			{
				if (Equals(licenseClickedCommand, value))
					return;

				licenseClickedCommand = value;
				OnPropertyChanged(nameof(LicenseClickedCommand));
			}
		}

		private async void ClosePage()
		{
			// Pops the modal stack, so this only closes the page when it was pushed modally.
			await Navigation.PopModalAsync();
		}

		private async void OpenLicenseUrl(string url)
		{
			// A null or empty URL does nothing, with no event and no dialog.
			if (!string.IsNullOrEmpty(url))
			{
				try
				{
					Analytics.TrackEvent("ExterneLink", "OpensourceLicentie");
					await Launcher.OpenAsync(url);
				}
				catch (FeatureNotSupportedException)
				{
					// Shows an alert from resource strings, so the exception does not escape this
					// async void method.
					await Dialogs.AlertAsync(Resources.Resources.IN052, Resources.Resources.FO043, Resources.Resources.KN005, null);
				}
			}
		}
	}
}
