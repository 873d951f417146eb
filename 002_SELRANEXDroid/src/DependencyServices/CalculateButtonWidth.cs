/*
 * Estimates how wide, in density-independent units, a button must be to fit a text. It measures
 * the text with the bundled bold typeface on a temporary Android Button, then adds a fixed
 * allowance for an image and a margin.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Util;
using Android.Views;
using SELRANEX.Net.DependencyServices;
using Plugin.CurrentActivity;
using Xamarin.Essentials;
using Xamarin.Forms.Platform.Android;
using Math = System.Math;
using Button = Android.Widget.Button;

namespace SELRANEX.Droid.DependencyServices
{
    public class CalculateButtonWidth : ICalculateButtonWidth
    {
        private const int imageSize = 30;
        private readonly Context _context;

        public CalculateButtonWidth()
        {
            _context = Application.Context;
        }

        public CalculateButtonWidth(Context context)
        {
            _context = context;
        }

        public double CalculateWidth(string text, double fontSize, bool hasImage)
        {
            var displayX = Xamarin.Essentials.Platform.CurrentActivity.Resources.DisplayMetrics;
            
            Button button = new Button(Xamarin.Essentials.Platform.CurrentActivity);
            button.TextSize = (float)fontSize;
            button.Typeface = Typeface.CreateFromAsset(Xamarin.Essentials.Platform.CurrentActivity.Assets, "RijksoverheidSansTextTT-Bold_2_0.ttf");
            
            // MeasureText uses the button's paint, so the size and typeface set above apply, and
            // it returns pixels.
            float textWidthInPixels = button.Paint.MeasureText(text);
            // Dividing by Density converts pixels to dp. For example, 300 px at density 3 gives
            // 100, plus 30 with an image, plus 10 margin, returns 140.
            float textWidth = textWidthInPixels / displayX.Density;
            
            if (hasImage)
            {
                textWidth += imageSize; // add the image size
            }

            return textWidth + 10; //margin
        }

        public double GetXdpiForDevice()
        {
            // This returns the system screen width in pixels divided by the scaled density, for
            // example 1080 / 2.75 ≈ 392.7.
            return Android.Content.Res.Resources.System.DisplayMetrics.WidthPixels / Android.Content.Res.Resources.System.DisplayMetrics.ScaledDensity;
        }
    }
}
