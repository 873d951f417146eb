using Xamarin.Forms;

namespace SELRANEX.Net.View.Controls.Views
{
    /// <summary>
    /// A label that makes its font smaller, down to MinimumFontSize, until its text fits the
    /// height it is given.
    /// </summary>
    public class AutoFontSizeLabel : Label
    {
        private const double MinimumFontSize = 10;
        private double _maximumFontSize = -1;

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            if (width <= 0 || height <= 0 || string.IsNullOrEmpty(Text))
            {
                return;
            }

            if (_maximumFontSize < 0)
            {
                _maximumFontSize = FontSize;
            }

            var fontSize = _maximumFontSize;
            FontSize = fontSize;
            while (fontSize > MinimumFontSize && Measure(width, double.PositiveInfinity).Request.Height > height)
            {
                fontSize--;
                FontSize = fontSize;
            }
        }
    }
}
