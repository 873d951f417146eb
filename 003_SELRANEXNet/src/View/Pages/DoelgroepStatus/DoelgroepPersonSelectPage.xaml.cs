/*
 * Code-behind for a MasterPage subclass that loads its XAML layout and keeps the app-wide
 * "TabletContentWidth" resource.
 */
using SELRANEX.Net.View.Pages.Framework;
using Xamarin.Forms;

namespace SELRANEX.Net.View.Pages.DoelgroepStatus
{
    public partial class DoelgroepPersonSelectPage : MasterPage
    {
        private readonly GridLength _maxTabletContentWidth;

        public DoelgroepPersonSelectPage()
        {
            // The indexer throws if the key is absent, and the unboxing cast fails unless the
            // stored value is a GridLength.
            _maxTabletContentWidth = (GridLength) Application.Current.Resources["TabletContentWidth"];
            InitializeComponent();
        }
    }
}
