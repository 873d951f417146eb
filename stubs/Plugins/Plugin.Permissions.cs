// Stand-in for the Plugin.Permissions package (not served here): the PermissionStatus the app's photo permission
// screen works with. PermissionsImplementation.Current.OnRequestPermissionsResult, which MainActivity calls, comes
// with the Android stand-in.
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
