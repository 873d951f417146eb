/*
 * Renders CustomEditor as a borderless field with a transparent background and word suggestions
 * turned off; hint text is black and body text uses the app's PrimaryTextColor resource.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using SELRANEX.Droid.CustomRenderers;
using SELRANEX.Net.View.Controls.Entries;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Color = Android.Graphics.Color;

[assembly: ExportRenderer(typeof(CustomEditor), typeof(CustomEditorRenderer))]
namespace SELRANEX.Droid.CustomRenderers
{
	public class CustomEditorRenderer : EditorRenderer
	{
		public CustomEditorRenderer(Context context) : base(context)
		{
		}

		protected override void OnElementChanged(ElementChangedEventArgs<Editor> e)
		{
			base.OnElementChanged(e);

			if (Control != null)
			{
                var gd = new GradientDrawable();
                gd.SetColor(Color.Transparent);
                Control.Background = gd;
				// The flag is ORed into the current input type, so the editor's other input
				// settings are kept.
				Control.SetRawInputType(Control.InputType | InputTypes.TextFlagNoSuggestions);

                Control.SetHintTextColor(Android.Content.Res.ColorStateList.ValueOf(Color.Black));
                // The cast throws at runtime if the resource is missing or is not a Xamarin.Forms
                // Color.
                var color = (Xamarin.Forms.Color)Application.Current.Resources["PrimaryTextColor"];
                Control.SetTextColor(color.ToAndroid());
            }
		}
	}
}
