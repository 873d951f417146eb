/*
 * Page that reads the tablet content width from application resources before building its XAML
 * layout.
 */
namespace SELRANEX.Net.View.Pages.Toeslagen.OpvangWijzigen.Samenvatting {
    public partial class BijwerkenGegevensPage : SELRANEX.Net.View.Pages.Framework.MasterPage {
        
        private readonly Xamarin.Forms.GridLength _maxTabletContentWidth;
        
        public BijwerkenGegevensPage() {
            // The cast throws if the TabletContentWidth resource is not a GridLength.
            this._maxTabletContentWidth = ((Xamarin.Forms.GridLength)(Xamarin.Forms.Application.Current.Resources["TabletContentWidth"]));
            this.InitializeComponent();
        }
    }
}
