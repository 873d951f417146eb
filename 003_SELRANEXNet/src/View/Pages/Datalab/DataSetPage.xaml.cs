/*
 * Xamarin.Forms page that loads its XAML layout, then binds it to a new DataSetViewModel.
 */
using SELRANEX.Net.View.ViewModels.Datalab;
using Xamarin.Forms;

namespace SELRANEX.Net.View.Pages.Datalab {
    public partial class DataSetPage : ContentPage {
        public DataSetPage() {
            InitializeComponent();
            // Each page constructs its own view model instance.
            BindingContext = new DataSetViewModel();
        }
    }
}
