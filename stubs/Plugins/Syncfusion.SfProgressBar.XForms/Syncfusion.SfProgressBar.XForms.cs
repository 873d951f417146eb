// Stand-in for the Syncfusion SfProgressBar control (Syncfusion.SfProgressBar.XForms, not served here):
// SfLinearProgressBar with the properties the app's XAML sets. Progress runs from 0 to 100 (a full bar).
using System;
using Xamarin.Forms;

namespace Syncfusion.XForms.ProgressBar
{
    /// <summary>
    /// A horizontal bar: a track, filled from the left as far as Progress; a value past either end
    /// shows as an empty or a full bar.
    /// </summary>
    public class SfLinearProgressBar : View
    {
        public static readonly BindableProperty ProgressProperty =
            BindableProperty.Create(nameof(Progress), typeof(double), typeof(SfLinearProgressBar), 0d,
                coerceValue: (bindable, value) => Math.Max(0d, Math.Min(100d, (double)value)));

        public static readonly BindableProperty ProgressColorProperty =
            BindableProperty.Create(nameof(ProgressColor), typeof(Color), typeof(SfLinearProgressBar), Color.Default);

        public static readonly BindableProperty TrackColorProperty =
            BindableProperty.Create(nameof(TrackColor), typeof(Color), typeof(SfLinearProgressBar), Color.Default);

        public static readonly BindableProperty TrackHeightProperty =
            BindableProperty.Create(nameof(TrackHeight), typeof(double), typeof(SfLinearProgressBar), 0d);

        public static readonly BindableProperty CornerRadiusProperty =
            BindableProperty.Create(nameof(CornerRadius), typeof(double), typeof(SfLinearProgressBar), 0d);

        public double Progress
        {
            get => (double)GetValue(ProgressProperty);
            set => SetValue(ProgressProperty, value);
        }

        public Color ProgressColor
        {
            get => (Color)GetValue(ProgressColorProperty);
            set => SetValue(ProgressColorProperty, value);
        }

        public Color TrackColor
        {
            get => (Color)GetValue(TrackColorProperty);
            set => SetValue(TrackColorProperty, value);
        }

        public double TrackHeight
        {
            get => (double)GetValue(TrackHeightProperty);
            set => SetValue(TrackHeightProperty, value);
        }

        public double CornerRadius
        {
            get => (double)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }
    }
}
