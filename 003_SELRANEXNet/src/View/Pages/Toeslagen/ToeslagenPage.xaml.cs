/*
 * Builds the Toeslagen page by reading a tablet width from app resources, loading the XAML layout
 * and binding a fresh view model.
 */
using SELRANEX.Net.View.Pages.Framework;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SELRANEX.Net.View.Pages.Toeslagen
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ToeslagenPage : MasterPage
    {
        private readonly GridLength _maxTabletContentWidth;

        public ToeslagenPage()
        {
            // The cast throws if the shared "TabletContentWidth" resource is not a GridLength.
            _maxTabletContentWidth = (GridLength)Application.Current.Resources["TabletContentWidth"];
            InitializeComponent();
            BindingContext = new ViewModels.Toeslagen.ToeslagenViewModel();
        }
    }
}
