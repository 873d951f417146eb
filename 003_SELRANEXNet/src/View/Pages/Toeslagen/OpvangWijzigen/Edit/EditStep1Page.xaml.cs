/*
 * A Xamarin.Forms page compiled from XAML that reads the app-wide tablet content width before
 * building its UI.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SELRANEX.Net.View.Pages.Toeslagen.OpvangWijzigen.Edit
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditStep1Page : Pages.Framework.MasterPage
    {
        private readonly GridLength _maxTabletContentWidth;

        public EditStep1Page()
        {
            // The resource must exist and hold a GridLength, or the constructor throws before the
            // XAML loads.
            _maxTabletContentWidth = (GridLength)Application.Current.Resources["TabletContentWidth"];
            InitializeComponent();
        }
    }
}
