/*
 * Code-behind for a tablet inbox flyout page. It opens with the flyout pane shown and binds to an
 * InboxTabletViewModel.
 */
using Microsoft.Extensions.DependencyInjection;
using SELRANEX.Net.View.ViewModels.Berichten;
using Xamarin.Forms;

namespace SELRANEX.Net.View.Pages.Berichten
{
    public partial class InboxTabletPage : FlyoutPage
    {
        public InboxTabletPage()
        {
            InitializeComponent();
            IsPresented = true;
            // ActivatorUtilities fills the view model's constructor arguments from the app's
            // service provider, so its dependencies must be registered there.
            BindingContext = ActivatorUtilities.CreateInstance<InboxTabletViewModel>(ServiceContainer.ServiceProvider);

        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
        }
    }
}
