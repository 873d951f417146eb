/*
 * Builds a Xamarin.Forms page from its XAML markup, first reading the shared tablet content width
 * from application resources.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SELRANEX.Net.View.Pages.Pincode
{
    public partial class PincodeHelpPage : ContentPage
    {
        readonly GridLength _maxTabletContentWidth;

        public PincodeHelpPage()
        {
            // The unboxing cast requires the "TabletContentWidth" resource to hold a GridLength
            // value.
            _maxTabletContentWidth = (GridLength)Application.Current.Resources["TabletContentWidth"];
            InitializeComponent();
        }
    }
}
