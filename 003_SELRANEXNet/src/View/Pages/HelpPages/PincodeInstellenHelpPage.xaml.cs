/*
 * Help page that reads a tablet content width from application resources and then builds its
 * XAML-defined layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SELRANEX.Net.View.Pages.HelpPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PincodeInstellenHelpPage : ContentPage
    {
        private readonly GridLength _maxTabletContentWidth;
        public PincodeInstellenHelpPage()
        {
            // Throws if the resource key is missing or its value is not a GridLength.
            _maxTabletContentWidth = (GridLength)Application.Current.Resources["TabletContentWidth"];

	        InitializeComponent ();
		}
	}
}
