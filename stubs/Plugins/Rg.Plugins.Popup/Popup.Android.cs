// Stand-in for the Android part of the Rg.Plugins.Popup package: Popup.Init(Context) gives the plugin the activity
// its popups show over; a popup pushed gets its renderer there (so its effects and custom renderers attach, and
// alerts from it show) and is laid out over the whole screen, and loses it when popped.
using Android.Content;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using FormsPlatform = Xamarin.Forms.Platform.Android.Platform;

namespace Rg.Plugins.Popup
{
    public static class Popup
    {
        public static Context Context { get; private set; }

        public static bool IsInitialized { get; private set; }

        public static void Init(Context context)
        {
            Context = context;
            IsInitialized = true;
        }

        internal static void Attach(PopupPage page)
        {
            if (Context == null || FormsPlatform.GetRenderer(page) != null)
            {
                return;
            }
            FormsPlatform.CreateRendererWithContext(page, Context);
            page.Layout(new Rectangle(0, 0, StandIn.Device.ScreenWidth / StandIn.Device.Density, StandIn.Device.ScreenHeight / StandIn.Device.Density));
        }

        internal static void Detach(PopupPage page)
        {
            var renderer = FormsPlatform.GetRenderer(page);
            if (renderer != null)
            {
                renderer.Dispose();
                FormsPlatform.SetRenderer(page, null);
            }
        }
    }
}
