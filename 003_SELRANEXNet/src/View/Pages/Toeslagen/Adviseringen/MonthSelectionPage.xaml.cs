/*
 * A page that reads the tablet content width from application resources when it is built, before
 * loading its XAML layout.
 */
using SELRANEX.Net.i18n;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SELRANEX.Net.View.Pages.Toeslagen.Adviseringen
{
    public partial class MonthSelectionPage : Pages.Framework.MasterPage
    {
        private readonly GridLength _maxTabletContentWidth;
        
        public MonthSelectionPage()
        {
            // Throws if the TabletContentWidth resource is missing or is not a GridLength.
            _maxTabletContentWidth = (GridLength)Application.Current.Resources["TabletContentWidth"];
            InitializeComponent();
        }
    }
}
