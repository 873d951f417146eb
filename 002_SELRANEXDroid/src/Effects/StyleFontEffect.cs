/*
 * Gives native text views a bundled typeface and a size in sp, chosen from the element's
 * StyleSoort name. Unknown or unset names keep the regular font at 16 sp with the default style.
 */
using Android.Graphics;
using DroidTextView = Android.Widget.TextView;
using Xamarin.Forms.Platform.Android;
using SELRANEX.Net.View.Effects;

[assembly: Xamarin.Forms.ExportEffect(typeof(SELRANEX.Droid.Effects.StyleFontEffect), "StyleFontEffect")]

namespace SELRANEX.Droid.Effects {
    public class StyleFontEffect : PlatformEffect {
        private Android.Content.Context _context;
        private Android.Graphics.TypefaceStyle _typefaceStyle;
        /// <summary>
        /// Default size in sp for names that SetTypeFaceAndFont does not match.
        /// </summary>
        private float _factor = 16.0f;
        private Android.Graphics.Typeface _typeFace;

        protected override void OnAttached() {
            if (Control != null) {
                _context = Control.Context;
                // The context and regular font are loaded only when a Control exists. The bold
                // branch below reads _context, so it needs this step first.
                _typeFace = Typeface.CreateFromAsset(_context.ApplicationContext.Assets, "RijksoverheidSansTextTT-Regular_2_0.ttf");
            }
            SetTypeFaceAndFont(StyleEffect.GetStyleSoort(Element));
            if (Control is DroidTextView textControl) {
                textControl.SetTypeface(_typeFace, _typefaceStyle);
                // Sp units scale with the user's font size setting.
                textControl.SetTextSize(Android.Util.ComplexUnitType.Sp, _factor);
            }
        }

        protected override void OnDetached() {
        }

        /// <summary>
        /// Only "UICTFontTextStyleTitle2" changes the font, giving bold at 22 sp. Caption1 sets 14
        /// sp. Subhead and Title3 set 16 sp and keep the regular font and style.
        /// </summary>
        private void SetTypeFaceAndFont(string font) {
            switch (font) {
                case "UICTFontTextStyleTitle2":
                    _typeFace = Typeface.CreateFromAsset(_context.ApplicationContext.Assets, "RijksoverheidSansTextTT-Bold_2_0.ttf");
                    _typefaceStyle = Android.Graphics.TypefaceStyle.Bold;
                    _factor = 22.0f;
                    break;

                case "UICTFontTextStyleCaption1":
                    _factor = 14.0f;
                    break;
                case "UICTFontTextStyleSubhead":
                    _factor = 16.0f;
                    break;
                case "UICTFontTextStyleTitle3":
                    _factor = 16.0f;
                    break;
                default:
                    break;
            }
        }
    }
}
