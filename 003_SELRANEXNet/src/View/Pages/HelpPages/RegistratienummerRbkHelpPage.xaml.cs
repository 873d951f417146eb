/*
 * XAML-compiled help page that caches the app-wide tablet content width, then builds its layout.
 */
using SELRANEX.Net.View.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SELRANEX.Net.View.Pages.HelpPages {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegistratienummerRbkHelpPage : ContentPage {
        private readonly GridLength                                                            _maxTabletContentWidth;

        public RegistratienummerRbkHelpPage() {
            // Read from application resources before the XAML loads; the cast throws unless the
            // TabletContentWidth entry holds a GridLength.
            _maxTabletContentWidth = (GridLength) Application.Current.Resources["TabletContentWidth"];
            InitializeComponent();
        }
    }
}
