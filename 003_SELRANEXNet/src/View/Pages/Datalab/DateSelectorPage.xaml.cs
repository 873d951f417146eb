/*
 * Code-behind for a Xamarin.Forms page: builds its XAML controls and binds them to a new
 * DateSelectorViewModel.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using SELRANEX.Net.View.ViewModels.Datalab;


namespace SELRANEX.Net.View.Pages.Datalab
{
    public partial class DateSelectorPage : ContentPage
    {
        public DateSelectorPage()
        {
            InitializeComponent();
            // Each page instance gets its own view model, which its XAML bindings resolve against.
            BindingContext = new DateSelectorViewModel();
        }
    }
}
