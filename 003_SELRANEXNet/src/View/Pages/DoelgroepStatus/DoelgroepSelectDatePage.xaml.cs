/*
 * Xamarin.Forms page, derived from MasterPage, that reads the tablet content width from
 * application resources and then builds its XAML layout.
 */
using Xamarin.Forms;
using SELRANEX.Net.i18n;
using SELRANEX.Net.View.Pages.Framework;

namespace SELRANEX.Net.View.Pages.DoelgroepStatus
{
    public partial class DoelgroepSelectDatePage : MasterPage
    {
        readonly GridLength _maxTabletContentWidth;
        
        public DoelgroepSelectDatePage()
        {
            // The indexer throws if the key is missing, and the cast fails unless the resource is
            // a GridLength.
            _maxTabletContentWidth = (GridLength)Application.Current.Resources["TabletContentWidth"];
            InitializeComponent();
        }
    }
}
