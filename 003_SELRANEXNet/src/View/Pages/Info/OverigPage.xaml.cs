/*
 * Builds an info page that caches the tablet content width from application resources and binds to
 * a view model created through the dependency-injection container.
 */
using Microsoft.Extensions.DependencyInjection;
using Xamarin.Forms;
using SELRANEX.Net.View.ViewModels.Info;
using SELRANEX.Net.View.Pages.Framework;

namespace SELRANEX.Net.View.Pages.Info
{
    public partial class OverigPage : MasterPage
    {
        private readonly GridLength _maxTabletContentWidth;

        public OverigPage() : base()
        {
            // Read before InitializeComponent; the cast throws if the resource isn't a GridLength.
            _maxTabletContentWidth = (GridLength)Application.Current.Resources["TabletContentWidth"];
            InitializeComponent();

            // ActivatorUtilities fills the view model's constructor parameters from the service
            // provider, so the view model itself needn't be registered.
            BindingContext = ActivatorUtilities.CreateInstance<OverigViewModel>(ServiceContainer.ServiceProvider);
        }
    }
}
