/*
 * Xamarin.Forms page, built from compiled XAML, that reads the shared tablet content width from
 * application resources before loading its layout.
 */
using SELRANEX.Net.View.Pages.Framework;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SELRANEX.Net.View.Pages.DoelgroepStatus {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DoelgroepJaNeeVraagPage : MasterPage {
        private readonly GridLength _maxTabletContentWidth;
        public DoelgroepJaNeeVraagPage() {
            // Throws if the "TabletContentWidth" resource is missing or is not a GridLength.
            _maxTabletContentWidth = (GridLength) Application.Current.Resources["TabletContentWidth"];
            InitializeComponent();
        }
    }
}
