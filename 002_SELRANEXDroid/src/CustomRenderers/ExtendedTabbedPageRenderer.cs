/*
 * Extends the badge-capable tabbed page renderer for IBTabbedPage so that its bottom navigation
 * bar gets label visibility mode 1. When a new page is attached, it scans the renderer's child
 * view groups one level deep and sets that mode on any BottomNavigationView it finds.
 */
using Android.Content;
using Android.Views;
using Google.Android.Material.BottomNavigation;
using Plugin.Badge.Droid;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using View = Android.Views.View;

[assembly: ExportRenderer(typeof(IB.Tabbed.IBTabbedPage), typeof(SELRANEX.Droid.CustomRenderers.ExtendedTabbedPageRenderer))]
namespace SELRANEX.Droid.CustomRenderers
{
    public class ExtendedTabbedPageRenderer : BadgedTabbedPageRenderer
    {
        public ExtendedTabbedPageRenderer(Context context) : base(context)
        {
            // constructed and used automatically by Xamarin runtime
        }

        protected override void OnElementChanged(ElementChangedEventArgs<TabbedPage> e)
        {
            base.OnElementChanged(e);

            // Runs only on first attachment: if an old element existed or the new element is null,
            // nothing is changed.
            if (!(e.OldElement == null) || e.NewElement == null)
            {
                return;
            }

            // Loops through the childs of viewgroup till it finds a viewgroup. This viewgroup holds the bottom navigation bar.
            for (int i = 0; i <= ViewGroup.ChildCount - 1; i++)
            {
                View child = ViewGroup.GetChildAt(i);

                if (child is ViewGroup vg)
                {
                    // Only the renderer's grandchildren are checked, so a navigation view nested
                    // deeper is not found.
                    for (int j = 0; j <= vg.ChildCount - 1; j++)
                    {
                        SetLabelVisibilityMode(vg, j);
                    }
                }
            }
        }

        private static void SetLabelVisibilityMode(ViewGroup viewGroup, int j)
        {
            View child = viewGroup.GetChildAt(j);

            if (child is BottomNavigationView navigation)
            {
                navigation.LabelVisibilityMode = 1;
            }
        }
    }
}
