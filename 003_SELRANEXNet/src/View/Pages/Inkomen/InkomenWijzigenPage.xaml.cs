/*
 * Xamarin.Forms page code-behind that reads the shared "TabletContentWidth" GridLength from
 * application resources, then builds its XAML-defined layout.
 */
using SELRANEX.Net.View.Pages.Framework;
using Xamarin.Forms;

namespace SELRANEX.Net.View.Pages.Inkomen
{
    public partial class InkomenWijzigenPage : MasterPage
    {
        private readonly GridLength _maxTabletContentWidth;

        public InkomenWijzigenPage()
        {
            // The cast fails unless the application resources hold a GridLength under this key.
            _maxTabletContentWidth = (GridLength)Application.Current.Resources["TabletContentWidth"];
            InitializeComponent();
        }
    }
}
