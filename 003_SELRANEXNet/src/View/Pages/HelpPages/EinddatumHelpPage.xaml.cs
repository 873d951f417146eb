/*
 * Code-behind for a Xamarin.Forms help page that reads a tablet content width from application
 * resources, then builds its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SELRANEX.Net.View.Pages.HelpPages
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class EinddatumHelpPage : ContentPage
  {

    private readonly GridLength _maxTabletContentWidth;

    public EinddatumHelpPage()
    {
      // A missing "TabletContentWidth" key or a value that is not a GridLength throws here, so the
      // page fails to construct.
      _maxTabletContentWidth = (GridLength)Application.Current.Resources["TabletContentWidth"];
      InitializeComponent();
    }

  }
}
