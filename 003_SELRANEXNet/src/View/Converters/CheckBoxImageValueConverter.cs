using System;
using System.Globalization;
using Xamarin.Forms;

namespace SELRANEX.Net.View.Converters
{
    /// <summary>
    /// The check box image of a multiple-choice item: checked when the bound value is true.
    /// </summary>
    public class CheckBoxImageValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ImageSource.FromFile(value is bool selected && selected ? "icon_multi_checked" : "icon_multi_unchecked");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
