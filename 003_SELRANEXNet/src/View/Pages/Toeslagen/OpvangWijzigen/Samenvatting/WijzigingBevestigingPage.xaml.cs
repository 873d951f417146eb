/*
 * Code-behind for a page built on the shared master page; it caches an application-wide width
 * resource, then loads its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SELRANEX.Net.View.Pages.Toeslagen.OpvangWijzigen.Samenvatting
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WijzigingBevestigingPage : Framework.MasterPage
    {
        private readonly GridLength _maxTabletContentWidth;

        public WijzigingBevestigingPage()
        {
            // Throws if the application resources lack this key or hold a value that is not a
            // GridLength.
            _maxTabletContentWidth = (GridLength)Application.Current.Resources["TabletContentWidth"];

            InitializeComponent();
        }
    }
}
