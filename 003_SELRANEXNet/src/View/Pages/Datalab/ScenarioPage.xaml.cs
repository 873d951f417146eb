/*
 * Xamarin.Forms page whose XAML-declared controls bind to the scenario view model passed to its
 * constructor.
 */
using SELRANEX.Net.View.ViewModels.Datalab;
using Xamarin.Forms;

namespace SELRANEX.Net.View.Pages.Datalab
{
    public partial class ScenarioPage : ContentPage
    {
        public ScenarioPage(ScenarioViewModel scenarioViewModel)
        {
            InitializeComponent();

            // Child controls inherit this binding context, so their XAML bindings read from this
            // view model.
            BindingContext = scenarioViewModel;
        }
    }
}
