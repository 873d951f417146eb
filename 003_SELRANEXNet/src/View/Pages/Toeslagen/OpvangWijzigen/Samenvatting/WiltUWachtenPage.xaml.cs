/*
 * Code-behind for a compiled XAML page on MasterPage that caches the app's tablet content width
 * and then loads its layout.
 */
using SELRANEX.Net.View.Pages.Framework;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SELRANEX.Net.View.Pages.Toeslagen.OpvangWijzigen.Samenvatting
{ 
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WiltUWachtenPage : MasterPage
    {
        private readonly GridLength _maxTabletContentWidth;

        public WiltUWachtenPage() : base()
        {
            // The cast throws if the TabletContentWidth resource is missing or is not a
            // GridLength.
            _maxTabletContentWidth = (GridLength)Application.Current.Resources["TabletContentWidth"];
            InitializeComponent();
        }

    }
}
