/*
 * Groups an 18-character string into space-separated blocks for display and strips those spaces
 * again when converting back. Any other length gives an empty string, and non-string values give
 * null.
 */
using System;
using System.Xml.Serialization;
using System.Globalization;
using Xamarin.Forms;
using Microsoft.AspNetCore.WebUtilities;

namespace SELRANEX.Net.View.Converters
{
    public class IBanFormattedConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {            

            if (!(value is string))
            {
                return null;
            }

            string s = (string)value;

            string result = string.Empty;

            // The string splits as 4+4+4+4+2, so "ABCDEFGHIJKLMNOPQR" becomes "ABCD EFGH IJKL MNOP
            // QR", which is 22 characters including the four spaces.
            if (s.Length == 18)
            {
                result = ((string)value).Substring(0, 4) + ' ' +
                         ((string)value).Substring(4, 4) + ' ' +
                         ((string)value).Substring(8, 4) + ' ' +
                         ((string)value).Substring(12, 4) + ' ' +
                         ((string)value).Substring(16, 2);
            }


            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is string))
            {
                return null;
            }

            string s = (string)value;
            string result = string.Empty;

            // Only the 22-character spaced form that Convert produces is accepted. Removing its
            // spaces restores the 18 characters.
            if (s.Length == 22)
            {
                result = ((string)value).Replace(" ", string.Empty);

            }

            return result;
        }
    }
}
