using System;
using System.Globalization;
using Xamarin.Forms;

namespace SELRANEX.Net.View.Converters
{
    /// <summary>
    /// Italic font when the value is true, the regular font otherwise.
    /// </summary>
    public class BoolToItalicFontConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Application.Current.Resources[value is bool italic && italic ? "ItalicFont" : "RegularFont"];
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
