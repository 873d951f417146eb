/*
 * Draws a row of equal-width colored boxes behind a segmented control. The boxes are rebuilt only
 * when the segment count changes and are recolored whenever any of the four bindable properties
 * changes. Every property uses the same Redraw callback, which reads all current values from the
 * control, so the order in which XAML sets them does not matter.
 */
using Xamarin.Forms;

namespace SELRANEX.Net.View.Controls
{
    /// <summary>
    /// The background of a segmented control: NumberOfSegments equal parts side by side, the
    /// part at SelectedSegment (0-based) in PrimaryColor and the others in SecondaryColor.
    /// </summary>
    public class CustomSegmentedBackgroundControl : Grid
    {
        public static readonly BindableProperty PrimaryColorProperty =
            BindableProperty.Create(nameof(PrimaryColor), typeof(Color), typeof(CustomSegmentedBackgroundControl), Color.Default, propertyChanged: Redraw);

        public static readonly BindableProperty SecondaryColorProperty =
            BindableProperty.Create(nameof(SecondaryColor), typeof(Color), typeof(CustomSegmentedBackgroundControl), Color.Default, propertyChanged: Redraw);

        public static readonly BindableProperty NumberOfSegmentsProperty =
            BindableProperty.Create(nameof(NumberOfSegments), typeof(int), typeof(CustomSegmentedBackgroundControl), 0, propertyChanged: Redraw);

        public static readonly BindableProperty SelectedSegmentProperty =
            BindableProperty.Create(nameof(SelectedSegment), typeof(int), typeof(CustomSegmentedBackgroundControl), 0, propertyChanged: Redraw);

        public CustomSegmentedBackgroundControl()
        {
            ColumnSpacing = 0;
            // Touches pass through this grid and its boxes instead of being handled by the
            // background.
            InputTransparent = true;
        }

        public Color PrimaryColor
        {
            get => (Color)GetValue(PrimaryColorProperty);
            set => SetValue(PrimaryColorProperty, value);
        }

        public Color SecondaryColor
        {
            get => (Color)GetValue(SecondaryColorProperty);
            set => SetValue(SecondaryColorProperty, value);
        }

        public int NumberOfSegments
        {
            get => (int)GetValue(NumberOfSegmentsProperty);
            set => SetValue(NumberOfSegmentsProperty, value);
        }

        public int SelectedSegment
        {
            get => (int)GetValue(SelectedSegmentProperty);
            set => SetValue(SelectedSegmentProperty, value);
        }

        private static void Redraw(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (CustomSegmentedBackgroundControl)bindable;
            // The column count doubles as the record of how many boxes exist, and rebuilding from
            // scratch when it differs keeps one BoxView per column. E.g. going from 3 to 2
            // segments clears all three boxes and creates two. A count of 0 or less leaves the
            // grid empty.
            if (control.ColumnDefinitions.Count != control.NumberOfSegments)
            {
                control.Children.Clear();
                control.ColumnDefinitions.Clear();
                for (var i = 0; i < control.NumberOfSegments; i++)
                {
                    control.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                    var segment = new BoxView();
                    SetColumn(segment, i);
                    control.Children.Add(segment);
                }
            }

            // Runs on every change, including a change of color or selection alone; a
            // SelectedSegment outside 0 to count-1 leaves every box in SecondaryColor.
            for (var i = 0; i < control.Children.Count; i++)
            {
                ((BoxView)control.Children[i]).Color = i == control.SelectedSegment ? control.PrimaryColor : control.SecondaryColor;
            }
        }
    }
}
