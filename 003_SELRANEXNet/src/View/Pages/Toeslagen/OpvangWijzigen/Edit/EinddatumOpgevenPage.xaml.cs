using SELRANEX.Net.ViewModel;
using SELRANEX.Net.ViewModel.KOT;
using SELRANEX.Net.Model.Toeslagen;
using SELRANEX.Net.Model.Toeslagen.OpvangWijzigen;
using SELRANEX.Net.Portable.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;

using SELRANEX.Net.View.Pages.Framework;
using SELRANEX.Net.View.Pages.BOS;
using SELRANEX.Net.Portable.Common;

namespace SELRANEX.Net.View.Pages.Toeslagen.OpvangWijzigen.Edit
{
    public partial class EinddatumOpgevenPage : MasterPage
    {
        private readonly GridLength _maxTabletContentWidth;

        public EinddatumOpgevenPage()
        {
            // Throws if the "TabletContentWidth" resource is missing or is not a GridLength; the
            // XAML's centre column uses the same resource.
            _maxTabletContentWidth = (GridLength)Application.Current.Resources["TabletContentWidth"];
            InitializeComponent();
        }
    }
}
