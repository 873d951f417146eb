// Stand-in for Android.Widget, Android.Text (+ .Method) and Android.Webkit: text views keep their text, colours,
// font and input settings; typing on the keyboard (Type) goes through the key listener or the number keyboard, as
// the phone's keyboard does, and raises TextChanged; a web view loads a page (no engine: it reports the page
// finished, with a content height from the page's length) and asks its client about links that are followed.
using System;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Text.Method;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public class TextView : View
    {
        string _text = "";
        float _textSize = 14;

        public TextView(Context context) : base(context)
        {
            Paint.TextSize = _textSize * StandIn.Device.Density;
        }

        public string Text
        {
            get => _text;
            set
            {
                value ??= "";
                if (value != _text)
                {
                    _text = value;
                    TextChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public event EventHandler TextChanged;

        public string Hint { get; set; }

        public InputTypes InputType { get; set; } = InputTypes.ClassText;

        public IKeyListener KeyListener { get; set; }

        public GravityFlags Gravity { get; set; }

        public Paint Paint { get; } = new Paint();

        /// <summary>
        /// In scaled pixels (sp), as the property is set.
        /// </summary>
        public float TextSize
        {
            get => _textSize;
            set
            {
                _textSize = value;
                Paint.TextSize = value * StandIn.Device.Density;
            }
        }

        public Typeface Typeface
        {
            get => Paint.Typeface;
            set => Paint.Typeface = value;
        }

        public TypefaceStyle TypefaceStyle { get; private set; }

        public int CurrentTextColor { get; private set; } = Color.Black;

        public Android.Content.Res.ColorStateList HintTextColors { get; private set; }

        public bool AllCaps { get; private set; }

        public (float Radius, float Dx, float Dy, int Color) ShadowLayer { get; private set; }

        public Drawable[] CompoundDrawables { get; private set; } = new Drawable[4];

        public void SetTextColor(int color) => CurrentTextColor = color;

        public void SetHintTextColor(int color) => HintTextColors = Android.Content.Res.ColorStateList.ValueOf(color);

        public void SetHintTextColor(Android.Content.Res.ColorStateList colors) => HintTextColors = colors;

        public void SetCompoundDrawablesWithIntrinsicBounds(Drawable left, Drawable top, Drawable right, Drawable bottom) =>
            CompoundDrawables = new[] { left, top, right, bottom };

        public void SetRawInputType(InputTypes type) => InputType = type;

        public void SetShadowLayer(float radius, float dx, float dy, int color) => ShadowLayer = (radius, dx, dy, color);

        public void SetTypeface(Typeface tf, TypefaceStyle style)
        {
            Typeface = tf;
            TypefaceStyle = style;
        }

        public void SetTextSize(ComplexUnitType unit, float size) =>
            TextSize = unit == ComplexUnitType.Px ? size / StandIn.Device.Density : size;

        public void SetAllCaps(bool allCaps) => AllCaps = allCaps;

        /// <summary>
        /// The user types the text over what the field holds: a key listener takes only the characters it
        /// accepts, a number keyboard has only digits (and a minus when signed) and the decimal marks.
        /// </summary>
        public void Type(string text)
        {
            RequestFocus();
            var accepted = text.Where(c => KeyListener is DigitsKeyListener digits ? digits.Accepts(c)
                : (InputType & InputTypes.ClassNumber) != InputTypes.ClassNumber || char.IsDigit(c) || c == ',' || c == '.'
                    || (c == '-' && (InputType & InputTypes.NumberFlagSigned) != 0));
            Text = new string(accepted.ToArray());
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
            Focusable = true;
            Clickable = true;
        }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context)
        {
            Clickable = true;
            Focusable = true;
        }
    }

    public class DatePicker : View
    {
        public DatePicker(Context context) : base(context)
        {
        }

        public DateTime DateTime { get; set; } = DateTime.Today;

        /// <summary>
        /// The first and last date the picker offers, in milliseconds since 1-1-1970 (Android's defaults: 1900 to 2100).
        /// </summary>
        public long MinDate { get; set; } = new DateTimeOffset(1900, 1, 1, 0, 0, 0, TimeSpan.Zero).ToUnixTimeMilliseconds();

        public long MaxDate { get; set; } = new DateTimeOffset(2100, 12, 31, 0, 0, 0, TimeSpan.Zero).ToUnixTimeMilliseconds();

        /// <summary>
        /// Month is 0-based, as Android counts it. A date outside MinDate..MaxDate becomes the nearest one offered.
        /// </summary>
        public void UpdateDate(int year, int month, int dayOfMonth)
        {
            var date = new DateTime(year, month + 1, dayOfMonth);
            var min = DateTimeOffset.FromUnixTimeMilliseconds(MinDate).Date;
            var max = DateTimeOffset.FromUnixTimeMilliseconds(MaxDate).Date;
            DateTime = date < min ? min : date > max ? max : date;
        }
    }
}

namespace Android.Text
{
    [Flags]
    public enum InputTypes
    {
        Null = 0,
        ClassText = 1,
        ClassNumber = 2,
        NumberFlagSigned = 0x1000,
        NumberFlagDecimal = 0x2000,
        TextFlagNoSuggestions = 0x80000,
    }
}

namespace Android.Text.Method
{
    public interface IKeyListener
    {
    }

    public class DigitsKeyListener : Java.Lang.Object, IKeyListener
    {
        readonly string _accepted;

        DigitsKeyListener(string accepted)
        {
            _accepted = accepted;
        }

        public static DigitsKeyListener GetInstance(string accepted) => new DigitsKeyListener(accepted);

        internal bool Accepts(char c) => _accepted.IndexOf(c) >= 0;
    }
}

namespace Android.Webkit
{
    public interface IWebResourceRequest
    {
        Android.Net.Uri Url { get; }
    }

    public class WebViewClient : Java.Lang.Object
    {
        public virtual void OnPageStarted(WebView view, string url, Bitmap favicon)
        {
        }

        public virtual void OnPageFinished(WebView view, string url)
        {
        }

        /// <summary>
        /// False lets the web view follow the link itself.
        /// </summary>
        public virtual bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request) => false;
    }

    public class WebView : ViewGroup
    {
        public WebView(Context context) : base(context)
        {
        }

        public WebViewClient WebViewClient { get; private set; } = new WebViewClient();

        public string Url { get; private set; }

        /// <summary>
        /// The HTML the page was loaded with (null for a URL: there is no engine to fetch it).
        /// </summary>
        public string Html { get; private set; }

        /// <summary>
        /// The page's height in CSS pixels: a line of 20 for every 60 characters of its text.
        /// </summary>
        public int ContentHeight => Html == null ? 0 : Math.Max(20, Html.Length / 60 * 20);

        public void SetWebViewClient(WebViewClient client) => WebViewClient = client;

        public void LoadUrl(string url) => Load(url, null);

        public void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl) =>
            Load(baseUrl ?? "about:blank", data);

        /// <summary>
        /// A link on the page is followed: the client may take it, else the page goes there.
        /// </summary>
        public void FollowLink(string url)
        {
            if (!WebViewClient.ShouldOverrideUrlLoading(this, new Request(Android.Net.Uri.Parse(url))))
            {
                LoadUrl(url);
            }
        }

        void Load(string url, string html)
        {
            Url = url;
            Html = html;
            var client = WebViewClient;
            client.OnPageStarted(this, url, null);
            StandIn.Device.Loop.Post(() => client.OnPageFinished(this, url));
        }

        class Request : IWebResourceRequest
        {
            internal Request(Android.Net.Uri url)
            {
                Url = url;
            }

            public Android.Net.Uri Url { get; }
        }
    }
}
