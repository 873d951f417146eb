// Stand-in for Xamarin.Essentials.VersionTracking: the versions of the app this device has run, kept in a
// preferences file of their own; the first use in a process records the running version.
using System.Linq;

namespace Xamarin.Essentials
{
    public static class VersionTracking
    {
        const string Versions = "VersionTracking.Versions";

        static string _trackedFolder;
        static bool _isFirstLaunchEver;

        static string Name => AppInfo.PackageName + ".xamarinessentials.versiontracking";

        /// <summary>
        /// Records the running version; a device (data folder) seen for the first time in this process is read
        /// once, before the record.
        /// </summary>
        public static void Track()
        {
            if (_trackedFolder == StandIn.Device.DataFolder)
            {
                return;
            }

            _trackedFolder = StandIn.Device.DataFolder;
            var versions = Preferences.Read(Name).TryGetValue(Versions, out var stored) ? stored.Split('|').ToList() : new System.Collections.Generic.List<string>();
            _isFirstLaunchEver = versions.Count == 0;
            if (!versions.Contains(AppInfo.VersionString))
            {
                versions.Add(AppInfo.VersionString);
                Preferences.Set(Name, Versions, string.Join("|", versions));
            }
        }

        public static bool IsFirstLaunchEver
        {
            get
            {
                Track();
                return _isFirstLaunchEver;
            }
        }
    }
}
