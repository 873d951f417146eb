/*
 * Xamarin.Forms help page that builds its XAML-defined content on construction, after storing the
 * application's shared tablet content width.
 */
using SELRANEX.Net.i18n;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SELRANEX.Net.View.Pages.HelpPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DoelgroepStopDatumHelpPage : ContentPage
    {
        readonly GridLength _maxTabletContentWidth;

        public DoelgroepStopDatumHelpPage()
        {
            // Read before InitializeComponent; the cast throws unless the resource holds a
            // GridLength.
            this._maxTabletContentWidth = (GridLength)Application.Current.Resources[ "TabletContentWidth" ];
            this.InitializeComponent();
        }
    }
}
