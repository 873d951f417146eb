/*
 * Removes the native background from every Xamarin.Forms DatePicker once its native control
 * exists, which also removes the default underline; everything else is left to the base renderer.
 */
using SELRANEX.Droid.CustomRenderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.Content;
using AndroidApp = Android.App;
using Android.Views;
using Android.Content.Res;
using Android.Graphics.Drawables;

[assembly: ExportRenderer(typeof(DatePicker), typeof(DatePickerCustomRenderer))]
namespace SELRANEX.Droid.CustomRenderers
{
    public class DatePickerCustomRenderer : DatePickerRenderer
    {
        public DatePickerCustomRenderer(Context context)
            : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<DatePicker> e)
        {
            base.OnElementChanged(e);

            if (Control != null)
            {
                Control.Background = null;
            }
        }
    }
}
