/*
 * Extends the Xamarin.Forms Entry with bindable properties for three border colors (normal, focus
 * and error), read-only text and background colors, a left icon, a validity flag and a flag for
 * negative values. Each CLR property reads its BindableProperty through GetValue. Its setter
 * returns early when the new value equals the current one, and otherwise stores the value and
 * raises PropertyChanged by name. Nothing in this class reads these values back, so bindings,
 * styles or platform code outside it give them their effect.
 */
using System.Diagnostics.CodeAnalysis;
using Xamarin.Forms;

namespace SELRANEX.Net.View.Controls.Entries
{
    public class CustomEntry : Entry
    {
        /// <summary>
        /// The error border falls back to red when no value is set.
        /// </summary>
        public static readonly BindableProperty BorderErrorColorProperty = BindableProperty.Create(nameof(BorderErrorColor),
            typeof(Color), typeof(CustomEntry), Color.Red);

        /// <summary>
        /// The focus border falls back to blue when no value is set.
        /// </summary>
        public static readonly BindableProperty BorderFocusColorProperty = BindableProperty.Create(nameof(BorderFocusColor),
            typeof(Color), typeof(CustomEntry), Color.Blue);

        /// <summary>
        /// This color and the two read-only colors below use default(Color) as their fallback.
        /// </summary>
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor),
            typeof(Color), typeof(CustomEntry), default(Color));

        public static readonly BindableProperty ReadOnlyTextColorProperty = BindableProperty.Create(nameof(ReadOnlyTextColor),
            typeof(Color), typeof(CustomEntry), default(Color));

        public static readonly BindableProperty ReadOnlyBackgroundColorProperty = BindableProperty.Create(nameof(ReadOnlyBackgroundColor),
            typeof(Color), typeof(CustomEntry), default(Color));

        /// <summary>
        /// No default value is passed, so LeftIcon is null until it is assigned.
        /// </summary>
        public static readonly BindableProperty LeftIconProperty = BindableProperty.Create(nameof(LeftIcon),
            typeof(ImageSource), typeof(CustomEntry));

        /// <summary>
        /// IsValid starts as true, so a new entry reports itself valid until something sets it to
        /// false.
        /// </summary>
        public static readonly BindableProperty IsValidProperty = BindableProperty.Create(nameof(IsValid),
            typeof(bool), typeof(CustomEntry), true);

        /// <summary>
        /// NegativeValueAllowed starts as false, so negatives are off unless it is enabled.
        /// </summary>
        public static readonly BindableProperty NegativeValueAllowedProperty = BindableProperty.Create(nameof(NegativeValueAllowed),
            typeof(bool), typeof(CustomEntry), false);

        [AllowNull]
        public bool IsValid
        {
            get => (bool)GetValue(IsValidProperty);
            // Comparing first means that assigning the current value stores nothing and raises no
            // notification. The other setters follow the same pattern.
            set
            {
                if (IsValid == value) return;
                SetValue(IsValidProperty, value);
                OnPropertyChanged(nameof(IsValid));
            }
        }

        [AllowNull]
        public bool NegativeValueAllowed
        {
            get => (bool)GetValue(NegativeValueAllowedProperty);
            set
            {
                if (NegativeValueAllowed == value) return;
                SetValue(NegativeValueAllowedProperty, value);
                OnPropertyChanged(nameof(NegativeValueAllowed));
            }
        }

        [AllowNull]
        public ImageSource LeftIcon
        {
            get => (ImageSource)GetValue(LeftIconProperty);
            set
            {
                // The static object.Equals is used here because ImageSource is a reference type
                // and either side may be null. Two nulls count as equal, so clearing an already
                // empty icon does nothing.
                if (Equals(LeftIcon, value)) return;
                SetValue(LeftIconProperty, value);
                OnPropertyChanged(nameof(LeftIcon));
            }
        }

        [AllowNull]
        public Color ReadOnlyBackgroundColor
        {
            get => (Color)GetValue(ReadOnlyBackgroundColorProperty);
            set
            {
                // Color is a value type, so == compares the stored color rather than a reference.
                if (ReadOnlyBackgroundColor == value) return;
                SetValue(ReadOnlyBackgroundColorProperty, value);
                OnPropertyChanged(nameof(ReadOnlyBackgroundColor));
            }
        }

        [AllowNull]
        public Color BorderColor
        {
            get => (Color)GetValue(BorderColorProperty);
            set
            {
                if (BorderColor == value) return;
                SetValue(BorderColorProperty, value);
                OnPropertyChanged(nameof(BorderColor));
            }
        }

        [AllowNull]
        public Color BorderErrorColor
        {
            get => (Color)GetValue(BorderErrorColorProperty);
            set
            {
                if (BorderErrorColor == value) return;
                SetValue(BorderErrorColorProperty, value);
                OnPropertyChanged(nameof(BorderErrorColor));
            }
        }

        [AllowNull]
        public Color BorderFocusColor
        {
            get => (Color)GetValue(BorderFocusColorProperty);
            set
            {
                if (BorderFocusColor == value) return;
                SetValue(BorderFocusColorProperty, value);
                OnPropertyChanged(nameof(BorderFocusColor));
            }
        }

        [AllowNull]
        public Color ReadOnlyTextColor
        {
            get => (Color)GetValue(ReadOnlyTextColorProperty);
            set
            {
                if (ReadOnlyTextColor == value) return;
                SetValue(ReadOnlyTextColorProperty, value);
                OnPropertyChanged(nameof(ReadOnlyTextColor));
            }
        }
    }
}
