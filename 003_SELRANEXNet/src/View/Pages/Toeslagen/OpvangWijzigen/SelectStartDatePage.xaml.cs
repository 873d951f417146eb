/*
 * Xamarin.Forms page built from compiled XAML on the framework master page, reading the app-wide
 * tablet content width at construction.
 */
using SELRANEX.Net.View.Controls.Entries;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SELRANEX.Net.View.Pages.Toeslagen.OpvangWijzigen
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectStartDatePage : View.Pages.Framework.MasterPage
    {
        readonly GridLength _maxTabletContentWidth;

        public SelectStartDatePage()
        {
            // The cast fails when the page is constructed if the application resources hold no
            // GridLength under this key.
            _maxTabletContentWidth = (GridLength)Application.Current.Resources["TabletContentWidth"];
            InitializeComponent();
        }
    }
}
