/*
 * Renders CustomEntry as a padded field with a 3-pixel border drawn by a GradientDrawable, an
 * optional icon on the left and numeric-only input. OnElementChanged builds that drawable once,
 * and SetBackgroundColor restyles the same drawable later, when focus changes (tracked in
 * _hasFocus) or when a colour property changes. Text colour depends on the enabled and read-only
 * state, and the left icon is reloaded whenever LeftIcon changes.
 */
using SELRANEX.Net.View.Controls.Entries;
using System.ComponentModel;
using System.Threading.Tasks;
using Android.Content;
using Android.Text;
using Android.Text.Method;
using Android.Views;
using Android.Graphics;
using Android.Graphics.Drawables;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using SELRANEX.Droid.CustomRenderers;
using Color = Xamarin.Forms.Color;
using Entry = Xamarin.Forms.Entry;
using Xamarin.Forms.Internals;
using SELRANEX.Droid.Helpers;

[assembly: ExportRenderer(typeof(CustomEntry), typeof(CustomEntryRenderer))]
namespace SELRANEX.Droid.CustomRenderers
{
    [Preserve(AllMembers = true)]
    public class CustomEntryRenderer : EntryRenderer
    {
        public CustomEntryRenderer(Context ctx) : base(ctx)
        {

        }
        /// <summary>
        /// Null when the element is not a CustomEntry.
        /// </summary>
        public CustomEntry Entry => Element as CustomEntry;
        /// <summary>
        /// Set by the focus handler and read by SetBackgroundColor to choose between the focus
        /// border colour and the normal one.
        /// </summary>
        bool _hasFocus;

        protected override async void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);

            if (Control != null)
            {
                Control.FocusChange += Control_FocusChange;

                var gd = new GradientDrawable();
                gd.SetStroke(3, Entry.BorderColor.ToAndroid());
                gd.SetColor(Entry.BackgroundColor.ToAndroid());
                Control.SetBackground(gd);
                Control.SetPadding(20, 0, 20, 0);

                if (Entry != null)
                {
                    // Replaces the fill that was just set: transparent when the entry is enabled
                    // and editable, ReadOnlyBackgroundColor otherwise.
                    SetBackgroundColor();
                    await SetLeftIcon();
                    SetTextColor();
                    // With NegativeValueAllowed the field uses a signed number input type;
                    // otherwise a key listener limits typing to digits, comma and period.
                    if (Entry.NegativeValueAllowed)
                    {
                        Control.InputType = InputTypes.ClassNumber | InputTypes.NumberFlagSigned;
                    }
                    else
                        Control.KeyListener = DigitsKeyListener.GetInstance("1234567890,.");
                }
                // Marks the EditText's parent container as not important for accessibility; the
                // EditText keeps its own setting.
                if (EditText != null)
                {
                    var parentView = EditText.Parent as ViewGroup;
                    if (parentView != null)
                    {
                        parentView.ImportantForAccessibility = ImportantForAccessibility.No;
                    }
                }
            }
        }

        void SetTextColor()
        {
            var color = (Color)Application.Current.Resources["PrimaryTextColor"];
            Control.SetTextColor(color.ToAndroid());
            // Disabled or read-only entries replace the primary colour with ReadOnlyTextColor.
            if (!Entry.IsEnabled || Entry.IsReadOnly)
            {
                Control.SetTextColor(Entry.ReadOnlyTextColor.ToAndroid());
            }
        }

        void Control_FocusChange(object sender, FocusChangeEventArgs e)
        {
            _hasFocus = e.HasFocus;
            SetBackgroundColor();
        }

        /// <summary>
        /// Each changed property name is written to the console. The four colour properties restyle
        /// the border drawable, LeftIcon reloads the icon, and all other properties are handled
        /// only by the base renderer.
        /// </summary>
        protected override async void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            System.Console.WriteLine(e.PropertyName);
            switch (e.PropertyName)
            {
                case nameof(CustomEntry.ReadOnlyBackgroundColor):
                case nameof(CustomEntry.BackgroundColor):
                case nameof(CustomEntry.BorderFocusColor):
                case nameof(CustomEntry.BorderColor):
                    SetBackgroundColor();
                    break;
                case nameof(CustomEntry.LeftIcon):
                    await SetLeftIcon();
                    break;
            }
        }

        async Task SetLeftIcon()
        {
            // A null LeftIcon leaves any icon that is already set in place.
            if (Entry.LeftIcon != null)
            {
                // The handler is chosen by the image source's type and loads the bitmap
                // asynchronously.
                var handler = ImageSourceHandler.GetHandler(Entry.LeftIcon);

                var Bitmap = await handler.LoadImageAsync(Entry.LeftIcon, Context);
                var drawable = new BitmapDrawable(Context.Resources, Bitmap);
                // The icon is inset 20 pixels on each side and placed at the start of the text.
                var insetDrawable = new InsetDrawable(drawable, 20, 0, 20, 0);
                Control.SetCompoundDrawablesWithIntrinsicBounds(insetDrawable, null, null, null);
            }
        }

        void SetBackgroundColor()
        {
            var bg = Entry.IsEnabled && !Entry.IsReadOnly
                    ? Android.Graphics.Color.Transparent : Entry.ReadOnlyBackgroundColor.ToAndroid();

            var border = _hasFocus ? Entry.BorderFocusColor.ToAndroid() : Entry.BorderColor.ToAndroid();

            // Relies on Control.Background still being the GradientDrawable installed in
            // OnElementChanged; any other background makes this cast throw.
            GradientDrawable gd = (GradientDrawable)Control.Background;
            gd.SetStroke(3, border);
            gd.SetColor(bg);
        }
    }
}
