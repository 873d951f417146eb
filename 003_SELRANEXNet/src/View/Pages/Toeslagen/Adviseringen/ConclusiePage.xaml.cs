/*
 * Builds a Xamarin.Forms page on MasterPage, reading the tablet content width from application
 * resources before loading its compiled XAML.
 */
using SELRANEX.Net.View.Pages.Framework;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SELRANEX.Net.View.Pages.Toeslagen.Adviseringen
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConclusiePage : MasterPage
    {
        private readonly GridLength _maxTabletContentWidth;

        public ConclusiePage()
        {
            // The cast throws if the resource key is missing or holds something other than a
            // GridLength.
            _maxTabletContentWidth = (GridLength)Application.Current.Resources["TabletContentWidth"];

            InitializeComponent();
        }
    }
}
