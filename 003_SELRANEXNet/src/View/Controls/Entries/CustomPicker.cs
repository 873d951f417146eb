/*
 * Extends the platform picker with four color bindable properties: normal border, focused border,
 * read-only background and read-only text. A platform renderer or style can read these; the class
 * itself only stores them. Each is a TwoWay bindable property with a CLR wrapper whose setter
 * skips equal values before storing the new value and raising a change notification.
 */
using Xamarin.Forms;

namespace SELRANEX.Net.View.Controls.Entries
{
    public class CustomPicker : Picker
    {
		#region Binable Properties

		/// <summary>
		/// Defaults to blue, while the other three colors default to default(Color) and stay unset
		/// until a style, binding or page assigns them.
		/// </summary>
		public static readonly BindableProperty BorderFocusColorProperty = BindableProperty.Create(
			nameof(BorderFocusColor),
			typeof(Color),
			typeof(CustomEntry),
			Color.Blue,
			BindingMode.TwoWay
		);

		public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(
			nameof(BorderColor),
			typeof(Color),
			typeof(CustomEntry),
			default(Color),
			BindingMode.TwoWay
		);

		public static readonly BindableProperty ReadOnlyBackgroundColorProperty = BindableProperty.Create(
			nameof(ReadOnlyBackgroundColor),
			typeof(Color),
			typeof(CustomEntry),
			default(Color),
			BindingMode.TwoWay
		);

		public static readonly BindableProperty ReadOnlyTextColorProperty = BindableProperty.Create(
			nameof(ReadOnlyTextColor),
			typeof(Color),
			typeof(CustomEntry),
			default(Color),
			BindingMode.TwoWay
		);

		#endregion Binable Properties

		#region Properties

		public Color BorderColor
		{
			get => (Color)GetValue(BorderColorProperty);

			set
			{
				// Returning on an equal value keeps a TwoWay binding from echoing the same color
				// back and raising another notification; the three setters below follow the same
				// pattern.
				if (this.BorderColor == value) return;
				this.SetValue(BorderColorProperty, value);
				this.OnPropertyChanged(nameof(this.BorderColor));
			}
		}

		public Color BorderFocusColor
		{
			get => (Color)GetValue(BorderFocusColorProperty);

			set
			{
				if (this.BorderFocusColor == value) return;
				this.SetValue(BorderFocusColorProperty, value);
				this.OnPropertyChanged(nameof(this.BorderFocusColor));
			}
		}

		public Color ReadOnlyBackgroundColor
		{
			get => (Color)this.GetValue(ReadOnlyBackgroundColorProperty);

			set
			{
				if (this.ReadOnlyBackgroundColor == value) return;
				this.SetValue(ReadOnlyBackgroundColorProperty, value);
				this.OnPropertyChanged(nameof(this.ReadOnlyBackgroundColor));
			}
		}

		public Color ReadOnlyTextColor
		{
			get => (Color)this.GetValue(ReadOnlyTextColorProperty);

			set
			{
				if (this.ReadOnlyTextColor == value) return;
				this.SetValue(ReadOnlyTextColorProperty, value);
				this.OnPropertyChanged(nameof(this.ReadOnlyTextColor));
			}
		}

		#endregion Properties

	}
}
