/*
 * Page code-behind that stores a tablet content width from application resources, then builds the
 * XAML layout.
 */
using Xamarin.Forms;

namespace SELRANEX.Net.View.Pages.Toeslagen.OpvangWijzigen
{
    public partial class SelectChangeTypePage
    {
        readonly GridLength _maxTabletContentWidth;
        public SelectChangeTypePage()
        {
            // The cast throws if the resource is missing or is not a GridLength.
            _maxTabletContentWidth = (GridLength)Application.Current.Resources["TabletContentWidth"];
            InitializeComponent();
        }
    }
}
