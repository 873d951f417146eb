/*
 * Help page with compiled XAML that reads the shared tablet content width from application
 * resources, then builds its layout.
 */
using SELRANEX.Net.i18n;
using Microsoft.Extensions.DependencyInjection;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SELRANEX.Net.View.Pages.HelpPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WerkOptiesHelpPage : ContentPage
    {
        private readonly GridLength _maxTabletContentWidth;

        public WerkOptiesHelpPage()
        {
            // The cast fails if this resource is not a GridLength.
            _maxTabletContentWidth = (GridLength) Application.Current.Resources["TabletContentWidth"];
            InitializeComponent();
        }
    }
}
