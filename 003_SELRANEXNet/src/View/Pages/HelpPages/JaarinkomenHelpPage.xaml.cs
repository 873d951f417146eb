/*
 * Builds a help page from compiled XAML, reading a shared tablet content width from application
 * resources before the markup loads.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SELRANEX.Net.View.Pages.HelpPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class JaarinkomenHelpPage : ContentPage
    {
        private readonly GridLength _maxTabletContentWidth;

        public JaarinkomenHelpPage()
        {
            // Throws if the resource is missing or isn't a GridLength.
            _maxTabletContentWidth = (GridLength)Application.Current.Resources["TabletContentWidth"];

            InitializeComponent();
        }
    }
}
