/*
 * Xamarin.Forms page code-behind that caches the app-wide tablet content width resource, then
 * builds the compiled XAML layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SELRANEX.Net.View.Pages.Toeslagen.Adviseringen
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CorrectHoursSelectionPage : Framework.MasterPage
    {
        private readonly GridLength _maxTabletContentWidth;

        public CorrectHoursSelectionPage()
        {
            // Throws if the resource is missing or is not a GridLength.
            _maxTabletContentWidth = (GridLength)Application.Current.Resources["TabletContentWidth"];
            InitializeComponent();
        }
    }
}
