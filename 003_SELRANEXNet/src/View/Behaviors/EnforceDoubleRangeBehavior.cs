/*
 * Keeps a CustomEntry's text a number within optional MinValue and MaxValue bounds, both nullable
 * so either side can stay open. Attaching subscribes OnEntryTextChanged to the entry's
 * TextChanged, and each edit is stripped to digits, '.' and ',', parsed as a double, written back
 * in formatted form and then replaced by whichever bound it crosses.
 */
using System;
using System.Text.RegularExpressions;
using SELRANEX.Net.View.Controls.Entries;
using Xamarin.Forms;

namespace SELRANEX.Net.View.Behaviors
{
    public class EnforceDoubleRangeBehavior:BindableBehavior<CustomEntry>
    {
        public static BindableProperty MinValueProperty = BindableProperty.CreateAttached(
            nameof(MinValue),
            typeof(double?),
            typeof(EnforceIntRangeBehavior),
            null);
        public double? MinValue
        {
            get => (double?)GetValue(MinValueProperty);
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
            typeof(double?),
            typeof(EnforceIntRangeBehavior),
            null);
        public double? MaxValue
        {
            get => (double?)GetValue(MaxValueProperty);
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

        /// <summary>
        /// Each assignment to customEntry.Text can raise TextChanged and re-enter this handler with
        /// the rewritten text.
        /// </summary>
        public void OnEntryTextChanged(object sender, TextChangedEventArgs e)
        {
            var customEntry = (CustomEntry)sender;
            // For example "1a20" becomes "120"; input made only of other characters leaves text
            // empty, and the entry keeps what was typed.
            var text = Regex.Replace(e.NewTextValue, "[^\\d.,]", string.Empty);
            if (string.IsNullOrEmpty(text))
            {
                return;
            }
            // Parsing and the ToString calls below use the current culture, so which of '.' and
            // ',' counts as the decimal separator follows the device settings; text that fails to
            // parse is left unchanged.
            if (!double.TryParse(text, out var number))
            {
                return;
            }
            customEntry.Text = number.ToString();

            // Bounds are checked after the parsed value is written, so a crossed bound overwrites
            // it: with MinValue 1 and MaxValue 5, typing "9" shows "5".
            if (MinValue != null)
            {
                if (number < MinValue)
                {
                    customEntry.Text = MinValue.ToString();
                }
            }

            if (MaxValue != null)
            {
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
