namespace SELRANEX.Net.Data.Entities
{
    /// <summary>
    /// One open-source library of the app's list (Resources/Json/Opensource-packages.json).
    /// </summary>
    public class Bibliotheek
    {
        public string Title { get; set; }

        public string Description { get; set; }

        public string LicenseUrl { get; set; }

        /// <summary>
        /// The licence link is shown only for a library with a licence address.
        /// </summary>
        public bool LicenseAvailable => !string.IsNullOrEmpty(LicenseUrl);

        public string LicenseA11y => $"Licentie {Title}";
    }
}
