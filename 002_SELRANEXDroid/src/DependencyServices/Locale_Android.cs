using System.Globalization;
using SELRANEX.Net.Interfaces;

namespace SELRANEX.Droid.DependencyServices
{
    /// <summary>
    /// The culture of the phone's language setting (Java's "nl_NL" is .NET's "nl-NL").
    /// </summary>
    public class Locale_Android : ILocale
    {
        public CultureInfo GetCurrentCultureInfo()
        {
            var androidLocale = Java.Util.Locale.Default;
            return new CultureInfo(androidLocale.ToString().Replace("_", "-"));
        }
    }
}
