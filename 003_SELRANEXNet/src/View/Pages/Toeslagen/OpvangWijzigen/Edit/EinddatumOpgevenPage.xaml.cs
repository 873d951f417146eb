/*
 * Code-behind for a XAML page, derived from MasterPage, that reads a tablet width resource before
 * building its UI.
 */
using Xamarin.Forms;

using SELRANEX.Net.View.Pages.Framework;

namespace SELRANEX.Net.View.Pages.Toeslagen.OpvangWijzigen.Edit
{
    public partial class EinddatumOpgevenPage : MasterPage
    {
        private readonly GridLength _maxTabletContentWidth;

        public EinddatumOpgevenPage()
        {
            // Throws if the resource is missing or is not a GridLength.
            _maxTabletContentWidth = (GridLength)Application.Current.Resources["TabletContentWidth"];
            InitializeComponent();
        }
    }
}
