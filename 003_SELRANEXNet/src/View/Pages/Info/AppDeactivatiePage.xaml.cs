/*
 * Builds a compiled XAML page that reads a tablet width from application resources, loads its
 * markup and binds to a view model built from the shared service provider.
 */
using Microsoft.Extensions.DependencyInjection;
using SELRANEX.Net.i18n;
using SELRANEX.Net.View.Pages.Framework;
using SELRANEX.Net.View.ViewModels.Info;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SELRANEX.Net.View.Pages.Info
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppDeactivatiePage : MasterPage
    {
        private readonly GridLength _maxTabletContentWidth;

        public AppDeactivatiePage()
        {
            // The indexer throws if the key is absent, and the cast throws unless the resource is
            // a GridLength.
            _maxTabletContentWidth = (GridLength) Application.Current.Resources["TabletContentWidth"];
            InitializeComponent();
            // ActivatorUtilities fills constructor parameters from the provider, so the view model
            // itself need not be registered.
            BindingContext = ActivatorUtilities.CreateInstance<AppDeactivatieViewModel>(ServiceContainer.ServiceProvider);
        }

    }
}
