/*
 * Removes the native background from every Xamarin.Forms Picker once its native control exists,
 * which also removes the default underline; everything else is left to the base renderer.
 */
using SELRANEX.Droid.CustomRenderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.Content;
using AndroidApp = Android.App;
using Android.Views;
using Android.Content.Res;
using Android.Graphics.Drawables;

[assembly: ExportRenderer(typeof(Picker), typeof(PickerCustomRenderer))]
namespace SELRANEX.Droid.CustomRenderers
{
    public class PickerCustomRenderer : PickerRenderer
    {
        public PickerCustomRenderer(Context context)
            : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Picker> e)
        {
            base.OnElementChanged(e);

            if (Control != null)
            {
                Control.Background = null;
            }
        }
    }
}
