/*
 * XAML-compiled help page whose constructor reads the tablet content width from application
 * resources and then builds its markup-defined layout.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SELRANEX.Net.View.Pages.HelpPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EerderMeegeteldHelpPage : ContentPage
    {
        private readonly GridLength _maxTabletContentWidth;

        public EerderMeegeteldHelpPage()
        {
            // Throws if the "TabletContentWidth" resource is missing or is not a GridLength.
            _maxTabletContentWidth = (GridLength)Application.Current.Resources["TabletContentWidth"];
            InitializeComponent();
        }
    }
}
