/*
 * Builds a compiled XAML message page that reads a tablet width resource, loads its layout and
 * binds it to the given view model.
 */
using SELRANEX.Net.View.ViewModels.Framework;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SELRANEX.Net.View.Pages.Framework
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GenericMessagePage : ContentPage
    {
        private readonly GridLength _maxTabletContentWidth;

        public GenericMessagePage(GenericMessageViewModel genericMessageViewModel)
        {
            // The index and the cast throw if the application resources lack this key or hold a
            // different type under it.
            _maxTabletContentWidth = (GridLength)Application.Current.Resources["TabletContentWidth"];
            InitializeComponent();
            BindingContext = genericMessageViewModel;
        }
    }
}
