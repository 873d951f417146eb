using SELRANEX.Net.View.Base;
using SELRANEX.Net.View.Converters;
using SELRANEX.Net.View.Pages.Framework;
using SELRANEX.Net.View.Pages.Toeslagen.Huurtoeslag.Inkomen;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SELRANEX.Net.View.Pages.Toeslagen.Huurtoeslag
{
    public partial class HuurtoeslagOverzichtPage : MasterPage
    {
        /// <summary>
        /// Read at construction, before InitializeComponent; throws if the resource is missing or
        /// is not a GridLength.
        /// </summary>
        private readonly GridLength _maxTabletContentWidth = (GridLength)Application.Current.Resources["TabletContentWidth"];

        public HuurtoeslagOverzichtPage()
        {
            InitializeComponent();
        }
    }
}
