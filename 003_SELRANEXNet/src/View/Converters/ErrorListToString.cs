/*
 * Renders a List<string> as one HTML unordered-list string for display. Any other value, null
 * included, gives an empty string, and converting back is not supported.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Globalization;
using Xamarin.Forms;
using Microsoft.AspNetCore.WebUtilities;

namespace SELRANEX.Net.View.Converters
{
    public class ErrorListToString : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string result = string.Empty;

            if (!(value is List<string>))
            {
                return result;
            }

            List<string> C = (List<string>)value;

            // Each message becomes an li item in list order. An empty list still yields
            // "<ul></ul>".
            result = "<ul>";
            foreach (string message in C)
            {
                result = result + "<li>" + message + "</li>";
            }
            result += "</ul>";

            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
