/*
 * Builds a XAML-defined master page and reads the application-wide tablet content width resource
 * before its markup loads.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SELRANEX.Net.View.Pages.Toeslagen.OpvangWijzigen.Stop
{
    public partial class StopStep2Page : Framework.MasterPage
    {
        private readonly GridLength _maxTabletContentWidth;

        public StopStep2Page()
        {
            // Construction fails if this resource key is missing or its value is not a GridLength.
            _maxTabletContentWidth = (GridLength) Application.Current.Resources["TabletContentWidth"];
            InitializeComponent();
        }
    }
}
