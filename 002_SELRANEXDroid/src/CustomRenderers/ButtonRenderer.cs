/*
 * Replaces the renderer for every Xamarin.Forms Button to give it a flat, square-cornered look.
 * The button gets a rectangle filled with the element's background colour and stroked with its
 * border, wrapped in a light gray ripple that shows on touch. It also turns off all-caps text,
 * elevation and the press animator, centers the text, and marks the parent view as not important
 * for accessibility.
 */
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Graphics.Drawables.Shapes;

[assembly: ExportRenderer(typeof(Button), typeof(SELRANEX.Droid.CustomRenderers.ButtonRenderer))]
namespace SELRANEX.Droid.CustomRenderers
{
    public class ButtonRenderer : Xamarin.Forms.Platform.Android.ButtonRenderer
    {
        #region Constructors

        public ButtonRenderer(Android.Content.Context context) : base(context)
        {
            // constructed and used automatically by Xamarin runtime
        }

        #endregion

        #region Overriden Methods

        protected override void OnElementChanged(ElementChangedEventArgs<Button> e)
        {
            base.OnElementChanged(e);

            if (Control != null)
            {
                GradientDrawable gd = new GradientDrawable();
                gd.SetShape(ShapeType.Rectangle);
                gd.SetCornerRadius(0);
                gd.SetColor(Element.BackgroundColor.ToAndroid());
                // BorderWidth is truncated to whole pixels, so 1.5 becomes 1.
                gd.SetStroke((int)Element.BorderWidth, Element.BorderColor.ToAndroid());
                var bubackgroundDrawable = GetBackgroundDrawable(Android.Graphics.Color.LightGray, gd);

                Control.SetBackground(bubackgroundDrawable);
                Control.SetAllCaps(false);
                // Clearing the state animator and setting elevation to zero removes the raised
                // shadow that Android buttons have by default.
                Control.StateListAnimator = null;
                Control.Elevation = 0;
                Control.Gravity = Android.Views.GravityFlags.Center;

                var parentView = Control.Parent as Android.Views.ViewGroup;
                if (parentView != null)
                {
                    parentView.ImportantForAccessibility = Android.Views.ImportantForAccessibility.No;
                }
            }
        }

        #endregion

        #region Android Methods

        public static RippleDrawable GetBackgroundDrawable(int pressedColor, Drawable backgroundDrawable)
        {
            // With a null mask, the ripple is bounded by the background drawable's layers.
            return new RippleDrawable(GetPressedState(pressedColor), backgroundDrawable, null);
        }

        public static ColorStateList GetPressedState(int pressedColor)
        {
            // A single empty state set matches every state, so the ripple colour is pressedColor
            // in all cases.
            return new ColorStateList(new[] { new int[0] }, new[] { pressedColor });
        }

        #endregion
    }
}
