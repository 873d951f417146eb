using Xamarin.Forms;

namespace SELRANEX.Net.View.Controls.Views
{
    /// <summary>
    /// A WebView whose platform renderer sets its HeightRequest to the height of the loaded
    /// content, so it can sit inside a ScrollView.
    /// </summary>
    public class AutoSizeWebView : WebView
    {
    }
}
