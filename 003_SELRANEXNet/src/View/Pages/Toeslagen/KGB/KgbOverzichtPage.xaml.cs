/*
 * Code-behind for a XAML-compiled Xamarin.Forms page that reads a shared tablet content width from
 * application resources before building its UI.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SELRANEX.Net.View.Pages.Toeslagen.KGB
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class KgbOverzichtPage
    {
        private readonly GridLength _maxTabletContentWidth;

        public KgbOverzichtPage()
        {
            // The unboxing cast fails at runtime unless the "TabletContentWidth" resource holds a
            // GridLength.
            _maxTabletContentWidth = (GridLength) Application.Current.Resources["TabletContentWidth"];
            InitializeComponent();
        }
    }
}
