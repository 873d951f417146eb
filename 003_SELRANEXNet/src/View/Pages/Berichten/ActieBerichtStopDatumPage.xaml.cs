/*
 * Code-behind for a MasterPage-based page that reads a tablet content width from application
 * resources before building its XAML-defined layout.
 */
using SELRANEX.Net.View.Controls.Entries;
using SELRANEX.Net.View.Pages.Framework;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SELRANEX.Net.View.Pages.Berichten
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ActieBerichtStopDatumPage : MasterPage
    {
        private readonly GridLength _maxTabletContentWidth;

        public ActieBerichtStopDatumPage()
        {
            // The lookup throws if the key is missing, and the cast throws if the stored value is
            // not a GridLength.
            _maxTabletContentWidth = (GridLength)Application.Current.Resources["TabletContentWidth"];

            InitializeComponent();
        }
    }
}
