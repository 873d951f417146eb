using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SELRANEX.Net.View.Pages.Pincode
{
    /// <summary>
    /// Entering the PIN (PincodeViewModel) and choosing one (PincodeInstellenViewModel): the
    /// caller sets the view model as binding context.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PincodePage : ContentPage
    {
        private readonly GridLength _maxTabletContentWidth;

        public PincodePage()
        {
            // Throws if the application resources lack "TabletContentWidth" or hold a value that
            // is not a GridLength.
            _maxTabletContentWidth = (GridLength)Application.Current.Resources["TabletContentWidth"];
            InitializeComponent();
        }
    }
}
