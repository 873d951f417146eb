/*
 * A Xamarin.Forms page whose content comes entirely from its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SELRANEX.Net.View.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DummyPage : ContentPage
    {
        public DummyPage()
        {
            // Builds the XAML-declared controls.
            InitializeComponent();
        }
    }
}
