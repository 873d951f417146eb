using SELRANEX.Net.Helpers;
using SELRANEX.Net.Beheer;
using SELRANEX.Net.Models;
using SELRANEX.Net.View.Controls;
using SELRANEX.Net.View.Pages.Framework;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SELRANEX.Net.View.Pages.Toeslagen.Huurtoeslag
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HuurtoeslagOverzichtPage : MasterPage
    {
        public HuurtoeslagOverzichtPage()
        {
            // Named elements such as WijzigInkomenId and ScrollView stay null until this call
            // builds the page.
            InitializeComponent();
        }
    }
}
