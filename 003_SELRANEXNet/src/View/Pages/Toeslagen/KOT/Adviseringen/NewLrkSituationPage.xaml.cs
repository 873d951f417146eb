/*
 * Code-behind for a compiled XAML page whose constructor reads the application-wide tablet content
 * width resource and then builds the layout.
 */
using SELRANEX.Net.View.Pages.Framework;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SELRANEX.Net.View.Pages.Toeslagen.KOT.Adviseringen
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewLrkSituationPage
    {
        private readonly GridLength _maxTabletContentWidth;

        public NewLrkSituationPage()
        {
            // The resource lookup and cast throw if the key is missing or holds something other
            // than a GridLength.
            _maxTabletContentWidth = (GridLength) Xamarin.Forms.Application.Current.Resources["TabletContentWidth"];
            InitializeComponent();
        }
    }
}
