using Xamarin.Forms;
using SELRANEX.Net.Model;
using SELRANEX.Net.Utils;
using SELRANEX.Net.ViewModel.Inputs;
using Xamarin.Forms.Xaml;
using Plugin.DeviceInfo;
using SELRANEX.Net.View.Pages.Framework;

namespace SELRANEX.Net.View.Pages.Toeslagen.OpvangWijzigen.New
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewStep1Page : MasterPage
    {
        
    }
}
