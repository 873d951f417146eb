/*
 * Code-behind for a XAML page that reads a tablet content width from application resources and
 * binds the page to a view model built through dependency injection.
 */
using Microsoft.Extensions.DependencyInjection;
using SELRANEX.Net.View.Pages.Framework;
using SELRANEX.Net.View.ViewModels.Info;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SELRANEX.Net.View.Pages.Info
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OverdezeappPage : MasterPage
    {
        private readonly GridLength _maxTabletContentWidth;

        public OverdezeappPage()
        {
            // The cast fails if the resource is missing or is not a GridLength, so the page cannot
            // be constructed without it.
            _maxTabletContentWidth = (GridLength) Application.Current.Resources["TabletContentWidth"];

            InitializeComponent();
            // The view model's constructor arguments are resolved from the shared service
            // provider.
            BindingContext = ActivatorUtilities.CreateInstance<OverdezeappViewModel>(ServiceContainer.ServiceProvider);
        }
    }
}
