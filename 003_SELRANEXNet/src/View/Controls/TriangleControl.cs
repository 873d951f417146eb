using Xamarin.Forms;
using Xamarin.Forms.Shapes;

namespace SELRANEX.Net.View.Controls
{
    /// <summary>
    /// A right-angled triangle in the top left corner of its area, filled with PrimaryColor: the
    /// marker in the corner of a schema block.
    /// </summary>
    public class TriangleControl : ContentView
    {
        public static readonly BindableProperty PrimaryColorProperty =
            BindableProperty.Create(nameof(PrimaryColor), typeof(Color), typeof(TriangleControl), Color.Default,
                propertyChanged: (bindable, oldValue, newValue) => ((TriangleControl)bindable)._triangle.Fill = new SolidColorBrush((Color)newValue));

        private readonly Polygon _triangle = new Polygon();

        public TriangleControl()
        {
            InputTransparent = true;
            Content = _triangle;
        }

        public Color PrimaryColor
        {
            get => (Color)GetValue(PrimaryColorProperty);
            set => SetValue(PrimaryColorProperty, value);
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            _triangle.Points = new PointCollection { new Point(0, 0), new Point(width, 0), new Point(0, height) };
        }
    }
}
