/*
 * Restricts a CustomEntry to a whole number within optional MinValue and MaxValue bounds.
 * Attaching hooks OnEntryTextChanged to TextChanged, and each edit drops every non-digit, parses
 * the rest as an int, writes the normalized number back and then replaces it with any bound it
 * crosses.
 */
using System;
using System.Text.RegularExpressions;
using SELRANEX.Net.View.Controls.Entries;
using Xamarin.Forms;

namespace SELRANEX.Net.View.Behaviors
{
    public class EnforceIntRangeBehavior: BindableBehavior<CustomEntry>
    {
        public static BindableProperty MinValueProperty = BindableProperty.CreateAttached(
            nameof(MinValue),
            typeof(int?),
            typeof(EnforceIntRangeBehavior),
            null);
        public int? MinValue
        {
            get => (int?)GetValue(MinValueProperty);
            set
            {
                if (Equals(MinValue, value))
                {
                    return;
                }
                SetValue(MinValueProperty, value);
                OnPropertyChanged();
            }
        }
        public static BindableProperty MaxValueProperty = BindableProperty.CreateAttached(
            nameof(MaxValue),
            typeof(int?),
            typeof(EnforceIntRangeBehavior),
            null);
        public int? MaxValue
        {
            get => (int?)GetValue(MaxValueProperty);
            set
            {
                if (Equals(MaxValue, value))
                {
                    return;
                }
                SetValue(MaxValueProperty, value);
                OnPropertyChanged();
            }
        }

        public void OnEntryTextChanged(object sender, TextChangedEventArgs e)
        {
            var customEntry = (CustomEntry)sender;
            // Removing all non-digits also removes a minus sign, so "-7" becomes "7" and negative
            // values cannot be typed.
            var text = Regex.Replace(e.NewTextValue, "\\D", string.Empty);
            if (string.IsNullOrEmpty(text))
            {
                // Unlike the double variant, input with no digits clears the entry instead of
                // keeping the typed characters.
                customEntry.Text = text;
                return;
            }
            // Digit strings beyond Int32.MaxValue are treated as Int32.MaxValue.
            if (!int.TryParse(text, out var number))
            {
                number = int.MaxValue;
            }
            // Writing the parsed number back drops leading zeros, so "007" becomes "7".
            customEntry.Text = number.ToString();

            if (MinValue != null)
            {
                // The check runs on every keystroke: with MinValue 10, a first typed "1" is
                // replaced by "10" at once.
                if (number < MinValue)
                {
                    customEntry.Text = MinValue.ToString();
                }
            }

            if (MaxValue != null)
            {
                // An overflowing entry such as "99999999999" arrives here as 2147483647, so with
                // MaxValue 500 the entry shows "500".
                if (number > MaxValue)
                {
                    customEntry.Text = MaxValue.ToString();
                }
            }
        }

        protected override void OnAttachedTo(CustomEntry bindable)
        {
            base.OnAttachedTo(bindable);
            bindable.TextChanged += OnEntryTextChanged;
        }

        protected override void OnDetachingFrom(CustomEntry bindable)
        {
            base.OnDetachingFrom(bindable);
            bindable.TextChanged -= OnEntryTextChanged;
        }
    }
}
