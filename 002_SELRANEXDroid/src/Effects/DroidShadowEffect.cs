/*
 * Draws a text shadow on native text views using the radius, offsets and colour from the element's
 * ShadowEffect. Android Buttons are skipped. Any exception is written to the console instead of
 * being thrown.
 */
using System;
using System.Linq;
using Android.Graphics;
using Android.Widget;
using SELRANEX.Net.View.Effects;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ResolutionGroupName("SELRANEX")]
[assembly: Xamarin.Forms.ExportEffect(typeof(SELRANEX.Droid.Effects.DroidShadowEffect), "ShadowEffect")]

namespace SELRANEX.Droid.Effects {
    public class DroidShadowEffect : PlatformEffect {
        protected override void OnAttached() {
            try {
                var control = Control as TextView;
                // Android Button derives from TextView, so this check is needed to leave buttons
                // without a shadow.
                if (control is Button) {
                    return;
                }

                // If the element has no ShadowEffect, nothing is set.
                var effect = (ShadowEffect)Element.Effects.FirstOrDefault(e => e is ShadowEffect);
                if (effect != null) {
                    var radius = effect.Radius;
                    var distanceX = effect.DistanceX;
                    var distanceY = effect.DistanceY;
                    var color = effect.Color.ToAndroid();
                    control.SetShadowLayer(radius, distanceX, distanceY, color);
        }
            } catch (Exception ex) {
                Console.WriteLine("Cannot set property on attached control. Error: {0}", ex.Message);

            }
        }

        protected override void OnDetached() {
        }
    }
}
