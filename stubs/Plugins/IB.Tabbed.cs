// Stand-in for the IB.Tabbed package's tabbed page (not served here): a Forms tabbed page.
namespace IB.Tabbed
{
    public class IBTabbedPage : Xamarin.Forms.TabbedPage
    {
    }
}
