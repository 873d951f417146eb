/*
 * Code-behind for a page built on MasterPage, which reads the "TabletContentWidth" application
 * resource as a GridLength before loading its compiled XAML.
 */
using SELRANEX.Net.View.Pages.Framework;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SELRANEX.Net.View.Pages.Toeslagen.OpvangWijzigen.New
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class NewStep2bPage : MasterPage
    {
        private readonly GridLength _maxTabletContentWidth;

        public NewStep2bPage()
        {
            // The cast throws if the resource is absent or is not a GridLength.
            _maxTabletContentWidth =
                (GridLength)Xamarin.Forms.Application.Current.Resources["TabletContentWidth"];
            InitializeComponent();
        }
    }
}
