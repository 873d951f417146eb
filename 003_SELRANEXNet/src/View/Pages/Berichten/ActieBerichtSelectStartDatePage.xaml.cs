/*
 * Code-behind for a compiled XAML page based on MasterPage, which reads the tablet content width
 * resource before building its layout.
 */
using SELRANEX.Net.View.Pages.Framework;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SELRANEX.Net.View.Pages.Berichten
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ActieBerichtSelectStartDatePage : MasterPage
    {
        private readonly GridLength _maxTabletContentWidth;

        public ActieBerichtSelectStartDatePage()
        {
            // The cast requires the TabletContentWidth resource to hold a GridLength, and the read
            // happens before InitializeComponent.
            _maxTabletContentWidth = (GridLength) Application.Current.Resources["TabletContentWidth"];

            InitializeComponent();
        }
    }
}
