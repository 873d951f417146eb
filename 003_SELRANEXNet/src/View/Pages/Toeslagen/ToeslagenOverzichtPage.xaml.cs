/*
 * Builds a page that caches the app-wide tablet content width, loads its XAML layout and then
 * binds that layout to a fresh ToeslagenOverzichtViewModel.
 */
using SELRANEX.Net.View.Converters;
using SELRANEX.Net.View.Pages.Framework;
using SELRANEX.Net.View.ViewModels.Framework;
using SELRANEX.Net.View.ViewModels.Toeslagen;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SELRANEX.Net.View.Pages.Toeslagen
{
    public partial class ToeslagenOverzichtPage : MasterPage
    {
        private readonly GridLength _maxTabletContentWidth;

        public ToeslagenOverzichtPage()
        {
            // The cast throws if the resource is missing or is not a GridLength, so the page
            // cannot be constructed without it.
            _maxTabletContentWidth = (GridLength)Application.Current.Resources["TabletContentWidth"];

            InitializeComponent();

            // A new view model is created for each page instance, so no state is shared between
            // pages.
            BindingContext = new ToeslagenOverzichtViewModel();
        }
    }
}
