// Stand-in for the Plugin.Permissions package (not served here): the PermissionStatus the app's photo permission
// screen works with, and the Android side MainActivity passes permission results to.
namespace Plugin.Permissions.Abstractions
{
    /// <summary>
    /// Whether the app may use a protected device feature.
    /// </summary>
    public enum PermissionStatus
    {
        /// <summary>Not asked yet, or not known.</summary>
        Unknown,
        Denied,
        Granted
    }
}

namespace Plugin.Permissions
{
    public class PermissionsImplementation
    {
        public static PermissionsImplementation Current { get; } = new PermissionsImplementation();

        /// <summary>
        /// Completes the plugin's own requests; the app asks nothing through the plugin, so none is waiting.
        /// </summary>
        public void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
        {
        }
    }
}
