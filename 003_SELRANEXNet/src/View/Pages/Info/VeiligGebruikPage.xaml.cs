/*
 * Defines a page built from compiled XAML on the shared master page, first reading the tablet
 * content width from application-wide resources.
 */
using SELRANEX.Net.View.Pages.Framework;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SELRANEX.Net.View.Pages.Info
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VeiligGebruikPage : MasterPage
    {
        private readonly GridLength _maxTabletContentWidth;
        public VeiligGebruikPage()
        {
            // Throws if the resource is absent or isn't a GridLength.
            _maxTabletContentWidth = (GridLength)Application.Current.Resources["TabletContentWidth"];
            InitializeComponent();
        }
    }
}
