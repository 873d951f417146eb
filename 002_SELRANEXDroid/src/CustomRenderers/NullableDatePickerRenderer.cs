/*
 * Renders NullableDatePicker as a bordered, padded field with the date picker icon at its end, and
 * lets it show an empty value. The GradientDrawable built in OnElementChanged is restyled by
 * SetBackgroundColor on focus and colour changes. SetDate writes the date as text in a fixed
 * day-month-year pattern. The date dialog is replaced by one whose positive button commits the
 * picked date and whose negative button clears the date through the element.
 */
using Android.App;
using Android.Content;
using Android.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using SELRANEX.Droid.CustomRenderers;
using Entry = Xamarin.Forms.Entry;
using Application = Xamarin.Forms.Application;
using Color = Xamarin.Forms.Color;
using System;
using System.ComponentModel;
using Xamarin.Forms.Internals;
using Android.Graphics.Drawables;
using Android.Graphics;
using SELRANEX.Net.View.Controls.Entries;

[assembly: ExportRenderer(typeof(NullableDatePicker), typeof(NullableDatePickerRenderer))]
namespace SELRANEX.Droid.CustomRenderers
{
    [Preserve(AllMembers = true)]
    public class NullableDatePickerRenderer : DatePickerRenderer
    {
        public NullableDatePickerRenderer(Context ctx) : base(ctx)
        {

        }

        /// <summary>
        /// Null when Element is not a NullableDatePicker.
        /// </summary>
        public NullableDatePicker Entry => Element as NullableDatePicker;

        /// <summary>
        /// Set by the focus handler and read by SetBackgroundColor to pick the border colour.
        /// </summary>
        bool _hasFocus;

        protected override void OnElementChanged(ElementChangedEventArgs<DatePicker> e)

        {
            base.OnElementChanged(e);

            if (Control != null)
            {
                Control.FocusChange += Control_FocusChange;

                Control.SetPadding(20, 0, 0, 0);
                var gd = new GradientDrawable();
                gd.SetStroke(3, Entry.BorderColor.ToAndroid());
                gd.SetColor(Entry.BackgroundColor.ToAndroid());
                // A transparent hint colour keeps any hint text from showing while the field is
                // empty.
                Control.SetHintTextColor(Android.Graphics.Color.Transparent);

                var image = Context.GetDrawable(Resource.Drawable.icon_datepicker_);
             // The icon goes into the end slot of the compound drawables, after the text.
             Control.SetCompoundDrawablesWithIntrinsicBounds(null, null, image, null);


                Control.SetBackground(gd);

                if (Entry != null)
                {
                    // Replaces the fill that was just set: transparent when enabled,
                    // ReadOnlyBackgroundColor when disabled.
                    SetBackgroundColor();
                    SetTextColor();


                }
                if (EditText != null)
                {
                    var parentView = EditText.Parent as ViewGroup;
                    if (parentView != null)
                    {
                        parentView.ImportantForAccessibility = ImportantForAccessibility.No;
                    }
                }
                

                // With no NullableDate, the field is blanked instead of showing the picker's Date.
                if (!Entry.NullableDate.HasValue)
                {
                    Control.Text = string.Empty;
                }
            }
        }

        void SetTextColor()
        {
            var color = (Color)Application.Current.Resources["PrimaryTextColor"];
            Control.SetTextColor(color.ToAndroid());
            // Only IsEnabled is checked here; disabled pickers use ReadOnlyTextColor.
            if (!Entry.IsEnabled)
            {
                Control.SetTextColor(Entry.ReadOnlyTextColor.ToAndroid());
            }
        }

        void Control_FocusChange(object sender, FocusChangeEventArgs e)
        {
            _hasFocus = e.HasFocus;
            SetBackgroundColor();
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            switch (e.PropertyName)
            {
                case nameof(NullableDatePicker.ReadOnlyBackgroundColor):
                case nameof(NullableDatePicker.BackgroundColor):
                case nameof(NullableDatePicker.BorderFocusColor):
                case nameof(NullableDatePicker.BorderColor):
                    SetBackgroundColor();
                    break;
            }          

            // Any Date or Format change rewrites the text through SetDate, so the Format value
            // never changes the pattern shown.
            if (e.PropertyName == DatePicker.DateProperty.PropertyName ||
            e.PropertyName == DatePicker.FormatProperty.PropertyName)
            {
                SetDate(Element.Date);
            }
        }

        void SetBackgroundColor()
        {
            var bg = Entry.IsEnabled
                    ? Android.Graphics.Color.Transparent : Entry.ReadOnlyBackgroundColor.ToAndroid();

            var border = _hasFocus ? Entry.BorderFocusColor.ToAndroid() : Entry.BorderColor.ToAndroid();

            // Relies on Control.Background still being the GradientDrawable set in
            // OnElementChanged; any other background makes this cast throw.
            GradientDrawable gd = (GradientDrawable)Control.Background;
            gd.SetStroke(3, border);
            gd.SetColor(bg);
        }

        void SetDate(DateTime date)
        {
            // Fixed pattern: the 5th of March shows as 05-03 followed by the four-digit year.
            Control.Text = date.ToString("dd-MM-yyyy");
            Element.Date = date;
        }

         /// <summary>
         /// The dialog that is currently open; the button handlers read the selected date from its
         /// DatePicker.
         /// </summary>
         DatePickerDialog _dialog;

        protected override DatePickerDialog CreateDatePickerDialog(int year, int month, int day)

        {
 var view = (NullableDatePicker)Element;

            // The date-set callback copies the date to the element, clears IsFocused through the
            // renderer channel, drops native focus and forgets the dialog.
            _dialog = new DatePickerDialog(Context, (o, e) =>
            {
                view.Date = e.Date;
                ((IElementController)view).SetValueFromRenderer(VisualElement.IsFocusedProperty, false);
                Control.ClearFocus();
                _dialog = null;
            }, year, month, day);

            // Positive button: writes the dialog's date through SetDate, then calls the element's
            // AssignValue and unfocuses it.
            _dialog.SetButton("Gereed", (s, a) =>
            {
                SetDate(_dialog.DatePicker.DateTime);
                Entry.AssignValue();
                Element.Unfocus();
            });
            // Negative button: runs the element's CleanDate and blanks the text, leaving the field
            // empty.
            _dialog.SetButton2("Wissen", (s, a) =>
            {
                Entry.CleanDate();
                Control.Text = string.Empty;
            });
            return _dialog;
        }
    }

    
}
