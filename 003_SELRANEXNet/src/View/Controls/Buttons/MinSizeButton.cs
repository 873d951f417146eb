/*
 * Button that sets its WidthRequest to fit its text but never below MinWidth, which defaults to
 * 160. The override measures the text through a service resolved from ServiceContainer whenever
 * WidthRequest, MinWidth or Text changes.
 */
using SELRANEX.Net.DependencyServices;
using Xamarin.Forms;

namespace SELRANEX.Net.View.Controls.Buttons
{
    public class MinSizeButton: Button
    {
        public static readonly BindableProperty MinWidthProperty = BindableProperty.Create(nameof(MinWidth), typeof(int), typeof(MinSizeButton), 160);
        public int MinWidth
        {
            get => (int)GetValue(MinWidthProperty);
            set
            {
                if(MinWidth == value)
                {
                    return;
                }
                SetValue(MinWidthProperty, value);
                OnPropertyChanged();
            }
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // Resolved on every property change, including ones the condition below ignores.
            var calculateWidth = ServiceContainer.Resolve<ICalculateButtonWidth>();
            // Because WidthRequest is watched, the assignments below re-enter this method, and the
            // second pass computes the same width; font or image changes alone do not resize.
            if (propertyName == WidthRequestProperty.PropertyName || propertyName == MinWidthProperty.PropertyName || propertyName == TextProperty.PropertyName)
            {
                if (!string.IsNullOrEmpty(Text))
                {
                    var width = calculateWidth.CalculateWidth(Text, FontSize, false);
                    if (width > MinWidth)
                    {
                        if (ImageSource != null)
                        {
                            // With MinWidth 160, text measuring 200 gives 220 with an image and
                            // 200 without, and text measuring 100 gives 160.
                            WidthRequest = width + 20;
                        }
                        else
                        {
                            WidthRequest = width;
                        }
                    }
                    else
                    {
                        WidthRequest = MinWidth;
                    }
                }
            }
        }
    }
}
