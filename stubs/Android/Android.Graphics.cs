// Stand-in for Android.Graphics (+ .Drawables, .Drawables.Shapes), Android.Net.Uri, Android.Util and
// Android.Animation: colours, typefaces, paints and drawables as plain values that keep what is set on them
// (nothing is drawn); a paint measures text by the font size (half an em per character, there are no font files).
using System;

namespace Android.Graphics
{
    public readonly struct Color : IEquatable<Color>
    {
        readonly int _argb;

        public Color(int argb)
        {
            _argb = argb;
        }

        public Color(int r, int g, int b, int a)
            : this((a & 0xff) << 24 | (r & 0xff) << 16 | (g & 0xff) << 8 | (b & 0xff))
        {
        }

        public byte A => (byte)(_argb >> 24);
        public byte R => (byte)(_argb >> 16);
        public byte G => (byte)(_argb >> 8);
        public byte B => (byte)_argb;

        public static Color Transparent => new Color(0);
        public static Color Black => new Color(unchecked((int)0xff000000));
        public static Color White => new Color(unchecked((int)0xffffffff));
        public static Color LightGray => new Color(unchecked((int)0xffd3d3d3));

        public static implicit operator int(Color color) => color._argb;

        public bool Equals(Color other) => _argb == other._argb;
        public override bool Equals(object obj) => obj is Color other && Equals(other);
        public override int GetHashCode() => _argb;
        public override string ToString() => $"#{(uint)_argb:X8}";
    }

    public enum TypefaceStyle
    {
        Normal = 0,
        Bold = 1,
        Italic = 2,
        BoldItalic = 3,
    }

    public class Typeface : Java.Lang.Object
    {
        Typeface(string asset)
        {
            Asset = asset;
        }

        public static Typeface Default { get; } = new Typeface(null);

        /// <summary>
        /// The font file of the app's assets; null for the phone's own font.
        /// </summary>
        public string Asset { get; }

        /// <summary>
        /// Any path gives a typeface in this stub, because the asset is never opened. Android
        /// throws when the font asset does not exist.
        /// </summary>
        public static Typeface CreateFromAsset(Android.Content.Res.AssetManager mgr, string path) => new Typeface(path);
    }

    public class Bitmap : Java.Lang.Object
    {
        public Bitmap(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; }
        public int Height { get; }
    }

    public class Paint : Java.Lang.Object
    {
        public float TextSize { get; set; }

        public Typeface Typeface { get; set; }

        /// <summary>
        /// A null text measures 0 in this stub, where Android throws an IllegalArgumentException.
        /// </summary>
        public float MeasureText(string text) => (text?.Length ?? 0) * TextSize * 0.5f;
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
        /// <summary>
        /// The resource the drawable was loaded from, 0 for one made in code.
        /// </summary>
        public int ResourceId { get; internal set; }
    }

    public enum ShapeType
    {
        Rectangle = 0,
        Oval = 1,
    }

    public class GradientDrawable : Drawable
    {
        public ShapeType Shape { get; private set; }
        public float CornerRadius { get; private set; }
        public int Color { get; private set; }
        public int StrokeWidth { get; private set; }
        public int StrokeColor { get; private set; }

        public void SetShape(ShapeType shape) => Shape = shape;

        public void SetCornerRadius(float radius) => CornerRadius = radius;

        public void SetColor(int argb) => Color = argb;

        public void SetStroke(int width, int color)
        {
            StrokeWidth = width;
            StrokeColor = color;
        }
    }

    public class RippleDrawable : Drawable
    {
        public RippleDrawable(Android.Content.Res.ColorStateList color, Drawable content, Drawable mask)
        {
            RippleColor = color;
            Content = content;
            Mask = mask;
        }

        public Android.Content.Res.ColorStateList RippleColor { get; }
        public Drawable Content { get; }
        public Drawable Mask { get; }
    }

    public class BitmapDrawable : Drawable
    {
        public BitmapDrawable(Android.Content.Res.Resources res, Bitmap bitmap)
        {
            Bitmap = bitmap;
        }

        public Bitmap Bitmap { get; }
    }

    public class InsetDrawable : Drawable
    {
        public InsetDrawable(Drawable drawable, int insetLeft, int insetTop, int insetRight, int insetBottom)
        {
            Drawable = drawable;
            Insets = (insetLeft, insetTop, insetRight, insetBottom);
        }

        public Drawable Drawable { get; }
        public (int Left, int Top, int Right, int Bottom) Insets { get; }
    }
}

namespace Android.Graphics.Drawables.Shapes
{
    public class RectShape : Java.Lang.Object
    {
    }
}

namespace Android.Animation
{
    public class StateListAnimator : Java.Lang.Object
    {
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        readonly string _text;

        Uri(string text)
        {
            _text = text;
        }

        public static Uri Parse(string uriString) => new Uri(uriString);

        public string Scheme => _text.Contains(':') ? _text.Substring(0, _text.IndexOf(':')) : null;

        /// <summary>
        /// The host comes from .NET's parsing, which lower-cases it, while Android returns the host
        /// as written.
        /// </summary>
        public string Host => System.Uri.TryCreate(_text, UriKind.Absolute, out var uri) ? uri.Host : null;

        public override string ToString() => _text;
    }
}

namespace Android.Util
{
    public enum ComplexUnitType
    {
        Px = 0,
        Dip = 1,
        Sp = 2,
    }

    /// <summary>
    /// The phone's screen: StandIn.Device's size at its density (3, 480 dpi); the user's font scale is 1.
    /// </summary>
    public class DisplayMetrics : Java.Lang.Object
    {
        public float Density => StandIn.Device.Density;
        public float ScaledDensity => StandIn.Device.Density;
        public int DensityDpi => (int)(StandIn.Device.Density * 160);
        public int WidthPixels => StandIn.Device.ScreenWidth;
        public int HeightPixels => StandIn.Device.ScreenHeight;
    }
}
