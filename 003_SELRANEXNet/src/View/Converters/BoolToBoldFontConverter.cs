using System;
using System.Globalization;
using Xamarin.Forms;

namespace SELRANEX.Net.View.Converters
{
    /// <summary>
    /// Bold font when the value is true or, with a parameter, when the value equals the
    /// parameter (a selected segment number such as "0"); the regular font otherwise.
    /// </summary>
    public class BoolToBoldFontConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var bold = parameter == null ? value is bool b && b : Equals(value?.ToString(), parameter.ToString());
            return Application.Current.Resources[bold ? "BoldFont" : "RegularFont"];
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
