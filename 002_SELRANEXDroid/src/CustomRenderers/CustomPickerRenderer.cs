/*
 * Draws the Android picker with a stroked, filled GradientDrawable whose border and fill follow
 * the CustomPicker element. OnElementChanged installs that drawable and subscribes to focus
 * changes. Focus events and relevant property changes then recolor the same drawable through
 * SetBackgroundColor, using the last recorded focus state.
 */
using System.ComponentModel;
using Android.Content;
using Android.Graphics.Drawables;
using SELRANEX.Net.View.Controls.Entries;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace SELRANEX.Droid.CustomRenderers
{
    public class CustomPickerRenderer : PickerRenderer
    {
        /// <summary>
        /// Last focus state reported by the native control, which SetBackgroundColor reads to
        /// choose the focus or normal border colour.
        /// </summary>
        private bool _hasFocus;

        public CustomPickerRenderer(Context ctx) : base(ctx)
        {
        }

        public CustomPicker Entry => Element as CustomPicker;

        protected override void OnElementChanged(ElementChangedEventArgs<Picker> e)
        {
            base.OnElementChanged(e);

            if (Control != null)
            {
                Control.FocusChange += Control_FocusChange;
                GradientDrawable gdDrawable = new GradientDrawable();
                gdDrawable.SetStroke(3, Entry.BorderColor.ToAndroid());
                gdDrawable.SetColor(Entry.BackgroundColor.ToAndroid());
                Control.SetBackground(gdDrawable);
                // Keeps the existing top and bottom padding and sets only the horizontal padding,
                // to 20 pixels.
                Control.SetPadding(20, Control.PaddingTop, 20, Control.PaddingBottom);
                if (Entry != null)
                {
                    // Must run after SetBackground above, because SetBackgroundColor casts
                    // Control.Background to GradientDrawable and edits it in place.
                    SetBackgroundColor();
                    SetTextColor();
                }
            }
        }

        private void SetTextColor()
        {
            // The text colour is changed only for a disabled element.
            if (!Entry.IsEnabled)
            {
                Control.SetTextColor(Entry.ReadOnlyTextColor.ToAndroid());
            }
        }

        private void Control_FocusChange(object sender, Android.Views.View.FocusChangeEventArgs e)
        {
            _hasFocus = e.HasFocus;
            SetBackgroundColor();
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            System.Console.WriteLine(e.PropertyName);
            // Only these properties affect the drawable; any other name gets just the base
            // handling.
            switch (e.PropertyName)
            {
                case nameof(Entry.ReadOnlyBackgroundColor):
                case nameof(Entry.BackgroundColor):
                case nameof(Entry.BorderFocusColor):
                case nameof(Entry.BorderColor):
                case nameof(Entry.IsEnabled):
                    SetBackgroundColor();
                    break;
            }
        }

        private void SetBackgroundColor()
        {
            // An enabled picker gets a transparent fill, replacing the BackgroundColor applied at
            // creation, while a disabled one uses ReadOnlyBackgroundColor.
            var backgroundColor = Entry.IsEnabled ? Android.Graphics.Color.Transparent : Entry.ReadOnlyBackgroundColor.ToAndroid();
            var borderColor = _hasFocus ? Entry.BorderFocusColor.ToAndroid() : Entry.BorderColor.ToAndroid();
            var editTextBackground = (GradientDrawable)Control.Background;

            editTextBackground.SetStroke(3, borderColor);
            editTextBackground.SetColor(backgroundColor);
        }
    }
}
