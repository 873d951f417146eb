/*
 * Code-behind for a Xamarin.Forms help page that reads a shared tablet width from application
 * resources, then loads its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SELRANEX.Net.View.Pages.HelpPages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class EinddatumOpgevenHelpPage : ContentPage
	{
		private readonly GridLength _maxTabletContentWidth;

		public EinddatumOpgevenHelpPage()
		{
			// The indexer throws if the key is missing, and the cast throws if the stored value is
			// not a GridLength.
			_maxTabletContentWidth = (GridLength)Application.Current.Resources["TabletContentWidth"];

			InitializeComponent();
		}
	}
}
