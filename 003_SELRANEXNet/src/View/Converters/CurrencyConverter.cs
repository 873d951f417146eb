/*
 * Shows a number as text with two decimals and group separators, and reads typed text back as an
 * amount in hundredths.
 */
using System;
using System.Text.RegularExpressions;
using System.Globalization;
using Xamarin.Forms;


namespace SELRANEX.Net.View.Converters
{
    public class CurrencyConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double d = double.Parse(value.ToString());
            return d.ToString("N2");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Every non-digit is dropped and the rest is divided by 100, so "1.234,56" becomes
            // 123456 and then 1234.56. Text with no digits returns zero.
            string s = Regex.Replace(value.ToString(), @"\D", string.Empty);

            if (s.Length > 0)
            {
                if (double.TryParse(s, out double d))
                {
                    return d / 100;
                }
             
            }
            return decimal.Zero;

        }
    }
}
