/*
 * Popup page, compiled from XAML, that displays whatever MultiDetailPopupViewModel the caller
 * passes in.
 */
using SELRANEX.Net.View.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SELRANEX.Net.View.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MultiDetailPopupPage : Rg.Plugins.Popup.Pages.PopupPage
    {
        public MultiDetailPopupPage(MultiDetailPopupViewModel vm)
        {
            InitializeComponent();
            // Bindings declared in the XAML read from this view model.
            BindingContext = vm;
        }

    }
}
