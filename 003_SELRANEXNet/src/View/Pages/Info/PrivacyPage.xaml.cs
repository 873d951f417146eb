/*
 * Compiled-XAML page that caches the app-wide tablet content width resource on construction.
 */
using SELRANEX.Net.View.Pages.Framework;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SELRANEX.Net.View.Pages.Info
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrivacyPage : MasterPage
    {
        readonly GridLength _maxTabletContentWidth;

        public PrivacyPage()
        {
            // Throws if the key is missing or its value is not a GridLength.
            _maxTabletContentWidth = (GridLength)Application.Current.Resources["TabletContentWidth"];
            InitializeComponent();
        }
    }
}
