/*
 * Sets up the push notifications info page with a tablet width from the app resources and a view
 * model built through dependency injection.
 */
using SELRANEX.Net.View.ViewModels.Info;
using Microsoft.Extensions.DependencyInjection;
using Xamarin.Forms;

namespace SELRANEX.Net.View.Pages.Info
{
    public partial class PushNotificationsPage
    {
        readonly GridLength _maxTabletContentWidth;

        public PushNotificationsPage()
        {
            _maxTabletContentWidth = (GridLength) Application.Current.Resources["TabletContentWidth"];
            InitializeComponent();
            // ActivatorUtilities fills the view model's constructor arguments from the service
            // provider, so the model does not need to be registered itself.
            BindingContext = ActivatorUtilities.CreateInstance<PushNotificationsViewModel>(ServiceContainer.ServiceProvider);
        }
    }
}
