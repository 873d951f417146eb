/*
 * Partial page class that reads the tablet content width from application resources, then builds
 * its XAML layout.
 */
using SELRANEX.Net.View.Controls.Entries;
using Xamarin.Forms;

namespace SELRANEX.Net.View.Pages.DoelgroepStatus
{
	public partial class DoelgroepInkomenPage
	{
		private readonly GridLength _maxTabletContentWidth;
		
		public DoelgroepInkomenPage()
		{
			// Throws if the resource is missing or is not a GridLength.
			_maxTabletContentWidth = (GridLength)Application.Current.Resources["TabletContentWidth"];
			InitializeComponent();
		}
	}
}
