/*
 * Code-behind for an Rg.Plugins.Popup page that is shown above other pages; its compiled XAML
 * alone defines the layout.
 */
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SELRANEX.Net.View.Pages.Framework
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoadingOverlay : PopupPage
    {
        public LoadingOverlay()
        {
            InitializeComponent();
        }
    }
}
