/*
 * Xamarin.Forms help page that reads the shared tablet content width resource, then builds its
 * XAML layout.
 */
using Xamarin.Forms;

namespace SELRANEX.Net.View.Pages.HelpPages
{
    public partial class UrenPerMaandHelpPage : ContentPage
    {
        readonly GridLength _maxTabletContentWidth;

        public UrenPerMaandHelpPage()
        {
            // The cast throws if the resource is missing or is not a GridLength.
            _maxTabletContentWidth = (GridLength)Application.Current.Resources["TabletContentWidth"];
            InitializeComponent();
        }
    }
}
