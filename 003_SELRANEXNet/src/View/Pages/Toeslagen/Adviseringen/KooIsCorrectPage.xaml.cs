/*
 * Defines a compiled XAML page deriving from MasterPage that caches the app-wide tablet content
 * width before building its layout.
 */
using SELRANEX.Net.View.Pages.Framework;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SELRANEX.Net.View.Pages.Toeslagen.Adviseringen
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class KooIsCorrectPage : MasterPage
    {
        private readonly GridLength _maxTabletContentWidth;

        public KooIsCorrectPage()
        {
            // Throws if the TabletContentWidth resource is missing or is not a GridLength.
            _maxTabletContentWidth = (GridLength)Xamarin.Forms.Application.Current.Resources["TabletContentWidth"];

            InitializeComponent();
        }
    }
}
