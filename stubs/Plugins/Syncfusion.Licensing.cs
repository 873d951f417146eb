// Stand-in for the Syncfusion.Licensing package (not served here): SyncfusionLicenseProvider.RegisterLicense, which
// the app calls at start with its key. The key is kept and nothing validates it; nothing reports a licence.
namespace Syncfusion.Licensing
{
    public static class SyncfusionLicenseProvider
    {
        private static string _licenseKey;

        /// <summary>
        /// Keeps the key; it is not checked.
        /// </summary>
        public static void RegisterLicense(string licenseKey)
        {
            _licenseKey = licenseKey;
        }
    }
}
