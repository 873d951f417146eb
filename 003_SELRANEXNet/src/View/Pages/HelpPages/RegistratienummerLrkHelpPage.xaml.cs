/*
 * Code-behind for a compiled XAML help page that reads the shared tablet content width before
 * building its controls.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SELRANEX.Net.View.Pages.HelpPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegistratienummerLrkHelpPage : ContentPage
    {
		private readonly GridLength _maxTabletContentWidth;

		public RegistratienummerLrkHelpPage()
        {
			// The cast throws unless the application resource holds a GridLength.
			_maxTabletContentWidth = (GridLength)Application.Current.Resources["TabletContentWidth"];

			InitializeComponent();
		}
	}
}
