// Stand-in for the Plugin.Badge package's shared part (Plugin.Badge.Abstractions, not served here): the attached
// TabBadge.BadgeText the app's XAML sets on a tab's page. The tab bar shows it; the Android renderer
// (Plugin.Badge.Droid.BadgedTabbedPageRenderer) comes with the Android stand-in.
using Xamarin.Forms;

namespace Plugin.Badge.Abstractions
{
    /// <summary>
    /// The badge on the tab of a page; empty or null shows none.
    /// </summary>
    public static class TabBadge
    {
        public static readonly BindableProperty BadgeTextProperty =
            BindableProperty.CreateAttached("BadgeText", typeof(string), typeof(TabBadge), default(string));

        public static string GetBadgeText(BindableObject view) => (string)view.GetValue(BadgeTextProperty);

        public static void SetBadgeText(BindableObject view, string value) => view.SetValue(BadgeTextProperty, value);
    }
}
