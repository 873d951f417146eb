using System.Globalization;

namespace SELRANEX.Net.Interfaces
{
    /// <summary>
    /// The culture the platform shows the app's texts in.
    /// </summary>
    public interface ILocale
    {
        CultureInfo GetCurrentCultureInfo();
    }
}
