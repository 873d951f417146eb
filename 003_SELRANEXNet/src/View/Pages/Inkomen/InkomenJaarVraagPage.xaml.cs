/*
 * Code-behind for a compiled XAML page that reads the app's shared tablet content width before
 * building its XAML layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SELRANEX.Net.View.Pages.Inkomen
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InkomenJaarVraagPage
    {
        private readonly GridLength _maxTabletContentWidth;

        public InkomenJaarVraagPage()
        {
            // The cast throws unless the application resources hold a GridLength under this key.
            _maxTabletContentWidth = (GridLength)Application.Current.Resources["TabletContentWidth"];

            InitializeComponent();
        }
    }
}
