using Xamarin.Forms;

namespace SELRANEX.Net.View.Pages.Framework
{
    /// <summary>
    /// A page that may show a detail page and navigates through that page when it has one.
    /// </summary>
    public interface IMasterPage
    {
        string PageName { get; set; }

        INavigation NavigationDetail { get; set; }

        Page DetailPage { get; set; }
    }
}
