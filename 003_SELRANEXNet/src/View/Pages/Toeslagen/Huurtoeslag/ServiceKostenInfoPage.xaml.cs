/*
 * A Xamarin.Forms page that caches the app-wide TabletContentWidth resource as a GridLength, then
 * builds its XAML-compiled layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SELRANEX.Net.View.Pages.Toeslagen.Huurtoeslag
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ServiceKostenInfoPage : ContentPage
    {
        private readonly GridLength _maxTabletContentWidth;
        
        public ServiceKostenInfoPage()
        {
           // Application.Current must already exist, and the cast throws unless the resource holds
           // a GridLength.
           _maxTabletContentWidth = (GridLength)(Application.Current.Resources["TabletContentWidth"]);
            InitializeComponent();
            
        }
        
    }
}
