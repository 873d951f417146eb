/*
 * Page whose constructor reads the shared tablet content width resource, then builds its layout
 * from XAML.
 */
using SELRANEX.Net.View.Pages.Framework;
using Xamarin.Forms;

namespace SELRANEX.Net.View.Pages.Toeslagen.Adviseringen
{
    public partial class NewLrkSituationPage : MasterPage
    {
        private readonly GridLength _maxTabletContentWidth;

        public NewLrkSituationPage()
        {
            // The explicit cast throws if the "TabletContentWidth" resource is missing or is not a
            // GridLength.
            _maxTabletContentWidth = (GridLength)Application.Current.Resources["TabletContentWidth"];
            InitializeComponent();
        }
    }
}
