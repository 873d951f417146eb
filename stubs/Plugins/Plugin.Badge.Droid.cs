// Stand-in for the Android part of the Plugin.Badge package (not served here): the tabbed page renderer that shows
// each tab's TabBadge.BadgeText on its tab. The tab bar is the screen's: it reads the badge from the tab's page.
using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Plugin.Badge.Droid
{
    public class BadgedTabbedPageRenderer : Xamarin.Forms.Platform.Android.AppCompat.TabbedPageRenderer
    {
        public BadgedTabbedPageRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<TabbedPage> e)
        {
            base.OnElementChanged(e);
        }
    }
}
