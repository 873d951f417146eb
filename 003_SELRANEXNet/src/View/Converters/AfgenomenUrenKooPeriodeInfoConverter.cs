using System;
using System.Globalization;
using SELRANEX.Net.Services.Klantbeeld;
using Xamarin.Forms;

namespace SELRANEX.Net.View.Converters
{
    /// <summary>
    /// Builds the AfgenomenUrenKooPeriodeInfo of a provider row from the bound child BSN,
    /// provider id and year, in that order. Until all three are bound there is none.
    /// </summary>
    public class AfgenomenUrenKooPeriodeInfoConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null || values.Length < 3 || !(values[0] is string childBsn) || !(values[1] is string kooId) || !(values[2] is int year))
            {
                return null;
            }

            return new AfgenomenUrenKooPeriodeInfo(childBsn, kooId, year);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
