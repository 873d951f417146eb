using Microsoft.Extensions.DependencyInjection;
using SELRANEX.Net.View.ViewModels.Berichten;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SELRANEX.Net.View.Pages.Berichten
{
    /// <summary>
    /// The message list: the messages tab on a phone, the flyout of InboxTabletPage on a tablet.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InboxPage : ContentPage
    {
        public InboxPage()
        {
            InitializeComponent();
            // Constructor dependencies are resolved from the service container.
            BindingContext = ActivatorUtilities.CreateInstance<InboxViewModel>(ServiceContainer.ServiceProvider);
        }
    }
}
