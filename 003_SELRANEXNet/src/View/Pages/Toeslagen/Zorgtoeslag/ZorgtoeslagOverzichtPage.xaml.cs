/*
 * Builds a Xamarin.Forms page on MasterPage whose constructor reads the app-wide tablet content
 * width resource, then loads its compiled XAML layout.
 */
using SELRANEX.Net.Helpers;
using SELRANEX.Net.Interfaces;
using SELRANEX.Net.View.Pages.Framework;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SELRANEX.Net.View.Pages.Toeslagen.Zorgtoeslag
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ZorgtoeslagOverzichtPage : MasterPage
    {
        private readonly GridLength _maxTabletContentWidth;
        public ZorgtoeslagOverzichtPage()
        {
            // The unboxing cast throws unless this shared resource holds a GridLength.
            _maxTabletContentWidth = (GridLength)Application.Current.Resources["TabletContentWidth"];
            InitializeComponent();
        }
    }
}
