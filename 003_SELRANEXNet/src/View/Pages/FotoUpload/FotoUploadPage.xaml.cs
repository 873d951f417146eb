/*
 * Compiled XAML page code-behind that reads a tablet content width from application resources
 * before building its layout.
 */
using SELRANEX.Net.i18n;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SELRANEX.Net.View.Pages.FotoUpload
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FotoUploadPage
    {
        readonly GridLength _maxTabletContentWidth;

        public FotoUploadPage()
        {
            // The indexer and cast throw if the resource is missing or isn't a GridLength, so the
            // page then fails to construct.
            _maxTabletContentWidth = (GridLength)Application.Current.Resources["TabletContentWidth"];

            InitializeComponent();
        }
    }
}
