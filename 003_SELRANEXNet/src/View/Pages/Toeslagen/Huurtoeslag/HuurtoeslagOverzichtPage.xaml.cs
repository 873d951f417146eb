/*
 * Code-behind for a MasterPage subclass that builds its view from compiled XAML and reads a tablet
 * width from the application's shared resources.
 */
using SELRANEX.Net.View.Converters;
using SELRANEX.Net.View.Pages.Framework;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SELRANEX.Net.View.Pages.Toeslagen.Huurtoeslag
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HuurtoeslagOverzichtPage : MasterPage
    {
        /// <summary>
        /// This runs before the constructor body, so the resource must already be registered; a
        /// missing key or a value that isn't a GridLength throws during construction.
        /// </summary>
        private readonly GridLength _maxTabletContentWidth = (GridLength)Application.Current.Resources["TabletContentWidth"];

        public HuurtoeslagOverzichtPage()
        {
            InitializeComponent();
        }
    }
}
