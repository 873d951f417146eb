/*
 * Turns a bound byte array into an image source for Xamarin.Forms bindings. Any value that is not
 * a byte[] gives null, and converting back is not supported.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Forms;
using System.Globalization;

namespace SELRANEX.Net.View.Converters
{    
    public class ByteDataToImageSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ImageSource imgSource = null;

            byte[] imageAsBytes = value as byte[];
            if (imageAsBytes != null)
            {
                // The factory opens a new MemoryStream over the same array on each request, so the
                // image can be loaded more than once.
                imgSource = new StreamImageSource() { Stream = (token => Task.FromResult((Stream)new MemoryStream(imageAsBytes))) };
            }

            return imgSource;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }    
}
