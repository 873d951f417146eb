using Microsoft.Extensions.DependencyInjection;
using SELRANEX.Net.View.ViewModels.Berichten;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SELRANEX.Net.View.Pages.Berichten
{
    /// <summary>
    /// Shows the selected message (BerichtenService.SelectedMessage): pushed from the inbox on a
    /// phone, the detail of InboxTabletPage on a tablet.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DetailPage : ContentPage
    {
        private readonly GridLength _maxTabletContentWidth;

        public DetailPage()
        {
            // Throws if the application resources lack "TabletContentWidth" or hold a value that
            // is not a GridLength.
            _maxTabletContentWidth = (GridLength)Application.Current.Resources["TabletContentWidth"];
            InitializeComponent();
            // Constructor dependencies (the web view's base url) are resolved from the container.
            BindingContext = ActivatorUtilities.CreateInstance<DetailViewModel>(ServiceContainer.ServiceProvider);
        }
    }
}
