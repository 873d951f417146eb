/*
 * Wraps the date picker so a bound date can be empty. NullableDate is the nullable value a page
 * binds to, while the inherited Date and Format decide what the control shows. The
 * OnPropertyChanged override keeps the two in step both ways: a picked Date is copied into
 * NullableDate, and a non-null NullableDate is pushed into Date with the configured date format.
 * An empty NullableDate leaves Date untouched and sets Format to two spaces so the field looks
 * blank.
 */
using System;
using SELRANEX.Net.Configuration;
using Xamarin.Forms;

namespace SELRANEX.Net.View.Controls.Entries
{
	public class NullableDatePicker : DatePicker
	{
		/// <summary>
		/// TwoWay by default, so a date the user picks reaches the source.
		/// </summary>
		public static readonly BindableProperty NullableDateProperty = BindableProperty.Create(
			nameof(NullableDate),
			typeof(DateTime?),
			typeof(NullableDatePicker),
			defaultValue: default(DateTime?),
			defaultBindingMode: BindingMode.TwoWay
		);

		public static readonly BindableProperty BorderErrorColorProperty = BindableProperty.Create(
			nameof(BorderErrorColor),
			typeof(Color),
			typeof(NullableDatePicker),
			Color.Red,
			BindingMode.TwoWay
		);

		public static readonly BindableProperty BorderFocusColorProperty = BindableProperty.Create(
			nameof(BorderFocusColor),
			typeof(Color),
			typeof(NullableDatePicker),
			Color.Blue,
			BindingMode.TwoWay
		);

		public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(
			nameof(BorderColor),
			typeof(Color),
			typeof(NullableDatePicker),
			default(Color),
			BindingMode.TwoWay
		);

		public static readonly BindableProperty ImageBackgroundColorProperty = BindableProperty.Create(
			nameof(ImageBackgroundColor),
			typeof(Color),
			typeof(NullableDatePicker),
			default(Color),
			BindingMode.TwoWay
		);

		public static readonly BindableProperty ReadOnlyBackgroundColorProperty = BindableProperty.Create(
			nameof(ReadOnlyBackgroundColor),
			typeof(Color),
			typeof(NullableDatePicker),
			default(Color),
			BindingMode.TwoWay
		);

		public static readonly BindableProperty ReadOnlyTextColorProperty = BindableProperty.Create(
			nameof(ReadOnlyTextColor),
			typeof(Color),
			typeof(NullableDatePicker),
			default(Color),
			BindingMode.TwoWay
		);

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

		public Color ReadOnlyBackgroundColor
		{
			get => (Color)GetValue(ReadOnlyBackgroundColorProperty);

			set
			{
				if (ReadOnlyBackgroundColor == value) return;
				SetValue(ReadOnlyBackgroundColorProperty, value);
				OnPropertyChanged(nameof(ReadOnlyBackgroundColor));
			}
		}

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

		public Color ImageBackgroundColor
		{
			get => (Color)GetValue(ImageBackgroundColorProperty);

			set
			{
				if (ImageBackgroundColor == value) return;
				SetValue(ImageBackgroundColorProperty, value);
				OnPropertyChanged(nameof(ImageBackgroundColor));
			}
		}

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

		public DateTime? NullableDate
		{
			get => (DateTime?)GetValue(NullableDateProperty);

			set
			{
				// Nullable.Equals treats two nulls as equal and otherwise compares values, so
				// clearing an empty date or re-setting the same day exits here. This return also
				// ends the Date-to-NullableDate sync, because the echoed Date change sets back an
				// equal value.
				if (Nullable.Equals(NullableDate, value)) return;

				SetValue(NullableDateProperty, value);
				UpdateDate();

				OnPropertyChanged(nameof(NullableDate));
			}
		}

		public void CleanDate()
		{
			// Clears the value; Date keeps its old day and only the two-space Format hides it.
			NullableDate = null;
			UpdateDate();
		}

		public void AssignValue()
		{
			// Commits the day the control currently holds. For example, after CleanDate has left
			// Date on 5 March but hidden, this sets NullableDate to 5 March and shows it in the
			// configured format.
			NullableDate = Date;
			UpdateDate();
		}

		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();

			// Reapplies the format after a new binding context, so the display matches whatever
			// NullableDate that context supplied.
			UpdateDate();
		}

		protected override void OnPropertyChanged(string propertyName = null)
		{
			base.OnPropertyChanged(propertyName);

			// When the user picks a day, copy it into the nullable value so the TwoWay binding
			// carries it to the source.
			if (propertyName == DateProperty.PropertyName)
			{
				NullableDate = Date;
			}

			if (propertyName == NullableDateProperty.PropertyName)
			{
				if(NullableDate.HasValue)
				{
					Date = NullableDate.Value;
					Format = GlobalAppSettings.Settings.DateFormat;
				}
				else
				{
					// Two spaces form the blank format rather than an empty string; Date still
					// holds a day underneath.
					Format = "  ";
				}
			}
		}

		private void UpdateDate()
		{
			if (NullableDate.HasValue)
			{
				Date = NullableDate.Value;
				Format = GlobalAppSettings.Settings.DateFormat;
			}
			else
			{
				Format = "  ";
			}
		}
	}
}
