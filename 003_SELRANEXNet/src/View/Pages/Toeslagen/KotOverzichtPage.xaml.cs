using SELRANEX.Net.View.Controls.Buttons;
using SELRANEX.Net.View.Pages.Framework;
using Xamarin.Forms;

namespace SELRANEX.Net.View.Pages.Toeslagen
{
    public partial class KotOverzichtPage : MasterPage
    {
        private readonly GridLength _maxTabletContentWidth;

        public KotOverzichtPage()
        {
            // Throws if the "TabletContentWidth" resource is missing or is not a GridLength, so
            // the page cannot open.
            _maxTabletContentWidth = (GridLength)Application.Current.Resources["TabletContentWidth"];
            InitializeComponent();
        }
    }
}
