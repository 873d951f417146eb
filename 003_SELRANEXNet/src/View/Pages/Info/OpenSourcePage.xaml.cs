/*
 * Code-behind for a XAML-compiled page whose constructor reads a shared tablet width from
 * application resources, then builds its UI.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SELRANEX.Net.View.Pages.Info
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OpenSourcePage
    {
        private readonly GridLength _maxTabletContentWidth;

        public OpenSourcePage()
        {
            // Throws if the "TabletContentWidth" key is missing from application resources or its
            // value is not a GridLength.
            _maxTabletContentWidth = (GridLength) Application.Current.Resources["TabletContentWidth"];
            InitializeComponent();
        }
    }
}
