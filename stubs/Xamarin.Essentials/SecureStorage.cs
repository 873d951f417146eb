// Stand-in for Xamarin.Essentials.SecureStorage: values the app keeps in the device's protected store, here a
// preferences file of their own in the device's data folder (on the phone they are encrypted with a key-store
// key; this device's data folder is its protected store).
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class SecureStorage
    {
        static string Name => AppInfo.PackageName + ".xamarinessentials.securestorage";

        /// <summary>
        /// Null when the key holds nothing.
        /// </summary>
        public static Task<string> GetAsync(string key) =>
            Task.FromResult(Preferences.Read(Name).TryGetValue(key, out var value) ? value : null);

        public static Task SetAsync(string key, string value)
        {
            Preferences.Set(Name, key, value);
            return Task.CompletedTask;
        }

        public static bool Remove(string key)
        {
            var present = Preferences.Read(Name).ContainsKey(key);
            Preferences.Set(Name, key, null);
            return present;
        }

        public static void RemoveAll()
        {
            foreach (var key in Preferences.Read(Name).Keys)
            {
                Preferences.Set(Name, key, null);
            }
        }
    }
}
