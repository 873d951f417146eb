using AutoMapper;
using System;

namespace SELRANEX.Net.Mappers
{
    /// <summary>
    /// AutoMapper converter for the date strings of the backend; an empty or unreadable date
    /// becomes null.
    /// </summary>
    public class DateTimeOffsetTypeConverter : ITypeConverter<string, DateTimeOffset?>
    {
        public DateTimeOffset? Convert(string source, DateTimeOffset? destination, ResolutionContext context)
        {
            return DateTimeOffset.TryParse(source, out var result) ? result : (DateTimeOffset?)null;
        }
    }
}
