using System;
using System.Globalization;
using Xamarin.Forms;

namespace SELRANEX.Net.View.Converters
{
    /// <summary>
    /// true becomes false and the other way round; a missing value counts as false.
    /// </summary>
    public class InverseBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool b && b);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool b && b);
        }
    }
}
